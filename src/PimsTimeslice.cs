/*
 * Holds the settings of one named timeslice as plain properties: an idle flag, a set number,
 * start, batch, sync, active and breaker values, three strings, and per-index minimum and maximum
 * rates. Only the constructor has logic, and it fills the rate arrays.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    internal class PimsTimeslice : PimsGlobalObject
    {
        private bool bIdle;
        private int iSet;
        private double dStart;
        private double dMinbatch;
        private double dSubbatch;
        private double dSync;
        private double dActive;
        private double dBreaker;
        /// <summary>
        /// Both rate arrays hold 100 entries, indices 0 to 99. The getters return the live arrays,
        /// so a caller changing an element changes this object. The setters replace the array,
        /// which may then be of any length.
        /// </summary>
        private double[] dMinrate = new double[100];
        private double[] dMaxrate = new double[100];
        /// <summary>
        /// The string settings start as empty strings rather than null.
        /// </summary>
        private string sThroughput = "";
        private string sSubslice = "";
        private string sPositive = "";

        public PimsTimeslice(string name) : base(name)
        {
            // Each minimum starts at 0.0 and each maximum at 1E+30 until a caller overwrites them.
            for (int i = 0; i < 100; i++)
            {
                this.dMinrate[i] = 0.0;
                this.dMaxrate[i] = 1E+30;
            }
        }

        public double Active
        {
            get
            {
                return this.dActive;
            }
            set
            {
                this.dActive = value;
            }
        }

        public double Breaker
        {
            get
            {
                return this.dBreaker;
            }
            set
            {
                this.dBreaker = value;
            }
        }

        public bool Idle
        {
            get
            {
                return this.bIdle;
            }
            set
            {
                this.bIdle = value;
            }
        }

        public int Iset
        {
            get
            {
                return this.iSet;
            }
            set
            {
                this.iSet = value;
            }
        }

        public double[] Maxrate
        {
            get
            {
                return this.dMaxrate;
            }
            set
            {
                this.dMaxrate = value;
            }
        }

        public double Minbatch
        {
            get
            {
                return this.dMinbatch;
            }
            set
            {
                this.dMinbatch = value;
            }
        }

        public double[] Minrate
        {
            get
            {
                return this.dMinrate;
            }
            set
            {
                this.dMinrate = value;
            }
        }

        public double Start
        {
            get
            {
                return this.dStart;
            }
            set
            {
                this.dStart = value;
            }
        }

        public string Subslice
        {
            get
            {
                return this.sSubslice;
            }
            set
            {
                this.sSubslice = value;
            }
        }

        public double Subbatch
        {
            get
            {
                return this.dSubbatch;
            }
            set
            {
                this.dSubbatch = value;
            }
        }

        public double Sync
        {
            get
            {
                return this.dSync;
            }
            set
            {
                this.dSync = value;
            }
        }

        public string Spositive
        {
            get
            {
                return this.sPositive;
            }
            set
            {
                this.sPositive = value;
            }
        }

        public string Throughput
        {
            get
            {
                return this.sThroughput;
            }
            set
            {
                this.sThroughput = value;
            }
        }
    }
}
