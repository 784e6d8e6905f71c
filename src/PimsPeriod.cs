using System;
using System.Xml.Serialization;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// Pims Period stores period tag specific data. It stores name of the period. 
	/// </summary>
	[Serializable]
    public class PimsPeriod : PimsGlobalObject
	{
		/// <summary>
		/// Period name
		/// </summary>
        protected string periodName = "";
        /// <summary>
        /// Order holds the period position, and StartDate is counted in days.
        /// </summary>
        protected int perOrder;
        protected double perStartDate;
        protected bool perRestperiod;
        /// <summary>
        /// A length of 1.0 is the standard period, and the PVF factor of 1.0 means no present value
        /// correction.
        /// </summary>
        protected double perLength = 1.0;
        protected double perPVF = 1.0;

        /// <summary>
        /// When true, deterministic variables in this period count towards the integer problem.
        /// </summary>
        protected bool perMIPflag = true;    // deterministic variables count towards IPs
        /// <summary>
        /// When false, the recursion equations for this period are left out of the problem.
        /// </summary>
        protected bool perRecurse = true;    // recursion equations are included in problem

		public PimsPeriod(string name) : base(name)
		{
		}

		/// <summary>
		/// Set / Get period name string
		/// </summary>
		public string PeriodName
		{
			get
			{
				return this.periodName;
			}
			set
			{
				periodName = value;
			}
		}

        /// <summary>
        /// Set / Get period duration, 1.0 is standard
        /// </summary>
        public double Length
        {
            get
            {
                return this.perLength;
            }
            set
            {
                perLength = value;
            }
        }

        /// <summary>
        /// Sets / gets present value correction factor for the period
        /// </summary>
        public double PVFFactor
        {
            get
            {
                return this.perPVF;
            }
            set
            {
                perPVF = value;
            }
        }

        /// <summary>
        /// Sets / gets integer flag for LP/IP mode
        /// </summary>
        public bool MIPFlag
        {
            get
            {
                return this.perMIPflag;
            }
            set
            {
                perMIPflag = value;
            }
        }

        /// <summary>
        /// Sets / gets recursion equation inclusion flag
        /// </summary>
        public bool RecurseFlag
        {
            get
            {
                return this.perRecurse;
            }
            set
            {
                perRecurse = value;
            }
        }

        /// <summary>
        /// Sets / gets restart period flag
        /// </summary>
        public bool RestPeriod
        {
            get
            {
                return this.perRestperiod;
            }
            set
            {
                perRestperiod = value;
            }
        }

        /// <summary>
        /// Sets / gets the starting date of this period in days
        /// </summary>
        public double StartDate
        {
            get
            {
                return this.perStartDate;
            }
            set
            {
                perStartDate = value;
            }
        }

        /// <summary>
        /// Sets / gets period order
        /// </summary>
        public int Order
        {
            get
            {
                return this.perOrder;
            }
            set
            {
                perOrder = value;
            }
        }
    }    
}
