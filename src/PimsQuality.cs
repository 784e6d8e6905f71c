using System;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
    /// A quality is an attribute of a compound, stream or process unit. Here quality is
	/// defined as a global entity with lower and upper bounds.
	/// </summary>
	[Serializable]
    public class PimsQuality : PimsGlobalObject
	{
        private bool qualityIndex;      /*  if this quality index is to be reported*/
        private bool weightQuality;     /*  weighted quality */
        private bool recursedQuality;   /*  recursed quality */
        private bool productQuality;    /*  product quality */
        private bool abmlQuality;       /*  this quality is auto generated */
        private bool abmlOutputQuality; /*  this quality has an output column in ABML */
        private bool abmlSlackQuality;  /*  this quality has a slack column in ABML */
        private bool interactionQuality;/*  this quality is to be used interactive Q matrix BLEND table */
        private bool skipSlackQuality;  /*  Q matrix BLEND table has no slack variables for this quality */
        private double weightFactor; /*  weighting factor */
        private double scaleFactor; /*  scaling factor */

        private double scdMin, scdMax;  /*  SCD spec range */
        private double wideMin, wideMax;  /*  wide spec range */
        private string wideMinTable, wideMaxTable;  /*  wide spec range */
        private string volumeEquivalent;  /* check if we can scale this quality with another volumetric quality */

		public PimsQuality(string name) : base(name)
		{
			qualityIndex = false;
			weightQuality = false;
			recursedQuality = false;
			productQuality = false;
            abmlQuality = false;
            abmlOutputQuality = false;
            abmlSlackQuality = false;
            interactionQuality = false;
            skipSlackQuality = false;

            // 1e30 serves as the unset marker. The wide range starts inverted (min above max) and
            // the SCD range starts fully open.
            weightFactor = 1.0e30;
            scaleFactor = 1.0;

            wideMin = 1.0e30;
            wideMax = -1.0e30;
            scdMin = -1.0e+30;
            scdMax = 1.0e+30;

            // These quality names are always marked as product qualities at construction. Matching
            // ignores case.
            if (name.ToUpper() == "VOC" || name.ToUpper() == "NOX" || name.ToUpper() == "TOX" ||
                name.ToUpper() == "EXT" || name.ToUpper() == "EXB" || name.ToUpper() == "THC" ||
                name.ToUpper() == "CNX")
            {
                productQuality = true;
            }
		}
        
        // was added to deal with product quality clearance
        public void Clear()
        {
	        this.wideMin = 1.0e30;
	        this.wideMax = -1.0e30;
            this.scdMin = -1.0e30;
            this.scdMax = 1.0e30;
            this.weightFactor = 1.0e30;
        }

        public PimsQuality Clone()
        {
            // Clone runs the constructor, so the product flag for the special names is set before
            // being overwritten by this quality's own flag.
            PimsQuality Q = new PimsQuality(Name);
            Q.abmlQuality = this.abmlQuality;
            Q.AbmlOutputQuality = this.AbmlOutputQuality;
            Q.AbmlSlackQuality = this.AbmlSlackQuality;
            Q.InteractionQuality = this.InteractionQuality;
            Q.SkipSlackQuality = this.skipSlackQuality;
            Q.ProductQuality = this.ProductQuality;
            Q.IndexQuality = this.IndexQuality;
            Q.RecursedQuality = this.RecursedQuality;
            Q.ScaleFactor = this.ScaleFactor;
            Q.ScdMin = this.ScdMin;
            Q.ScdMax = this.ScdMax;
            Q.WeightFactor = this.WeightFactor;
            Q.WeightQuality = this.WeightQuality;
            Q.WideMin = this.WideMin;
            Q.WideMax = this.WideMax;

            if (this.Description != null)
                Q.Description = String.Copy(this.Description);

            if (this.PlantTag != null)
                Q.PlantTag = String.Copy(this.PlantTag);

            if(this.VolumeEquivalent != null)
                Q.VolumeEquivalent = String.Copy(this.VolumeEquivalent);

            if (this.WideMinTable != null)
                Q.WideMinTable = String.Copy(this.WideMinTable);

            if (this.WideMaxTable != null)
                Q.WideMaxTable = String.Copy(this.WideMaxTable);

            if(this.TableReferenceList != null && this.TableReferenceList.Count > 0)
            {
                foreach(string ts in this.TableReferenceList)
                {
                    Q.TableReferenceList.Add(String.Copy(ts));
                }
            }

            return Q;
        }

		/// <summary>
		/// Set / Get index reporting switch
		/// </summary>
		public bool IndexQuality
		{
			get
			{
				return this.qualityIndex;
			}
			set
			{
				qualityIndex = value;
			}
		}

		/// <summary>
		/// Set/ Get volume weighted quality switch
		/// </summary>
		public bool WeightQuality
		{
			get
			{
				return this.weightQuality;
			}
			set
			{
				weightQuality = value;
			}
		}

		/// <summary>
		/// Set/ Get recursion quality switch
		/// </summary>
		public bool RecursedQuality
		{
			get
			{
				return this.recursedQuality;
			}
			set
			{
				recursedQuality = value;
			}
		}

		/// <summary>
		/// Set/Get product quality switch
		/// </summary>
		public bool ProductQuality
		{
			get
			{
                return this.productQuality;
			}
			set
			{
				productQuality = value;
			}
		}

        /// <summary>
        /// Gets/Sets an indicator that this is an ABML quality that is 
        /// automatically generated.
        /// </summary>
        public bool AbmlQuality
        {
            get
            {
                return abmlQuality;
            }
            set
            {
                abmlQuality = value;
            }
        }

        /// <summary>
        /// Gets/Sets an indicator that this is an ABML quality has output.
        /// </summary>
        public bool AbmlOutputQuality
        {
            get
            {
                return abmlOutputQuality;
            }
            set
            {
                abmlOutputQuality = value;
            }
        }

        /// <summary>
        /// Gets/Sets an indicator that this is an ABML quality is to have slack.
        /// </summary>
        public bool AbmlSlackQuality
        {
            get
            {
                return abmlSlackQuality;
            }
            set
            {
                abmlSlackQuality = value;
            }
        }

        /// <summary>
        /// Gets/Sets an indicator that this is quality is to be 
        /// used in interactive Q Matrix BLEND table.
        /// </summary>
        public bool InteractionQuality
        {
            get
            {
                return interactionQuality;
            }
            set
            {
                interactionQuality = value;
            }
        }

        /// <summary>
        /// Gets/Sets an indicator that the Q Matrix BLEND table has no 
        /// slack variables for this quality. 
        /// (It overrides the 'ABMLSlackQuality' flag.)
        /// </summary>
        public bool SkipSlackQuality
        {
            get
            {
                return skipSlackQuality;
            }
            set
            {
                skipSlackQuality = value;
            }
        }

		/// <summary>
		/// Set/ Get weight factor for weighted blending.
		/// </summary>
		public double WeightFactor
		{
			get
			{
                return this.weightFactor;
			}
			set
			{
				weightFactor = value;
			}
		}

		/// <summary>
		/// Set/Get scale factor for qualities that is used to scale quality value
		/// </summary>
		public double ScaleFactor
		{
			get
			{
				return this.scaleFactor;
			}
			set
			{
                // A scale of 1e30 is read as unset and stored as 1.0.
                if (value == 1.0e30)
                {
                    scaleFactor = 1.0;
                }
                else
                {
                    scaleFactor = value;
                }
			}
		}

        /// <summary>
        /// Set/ Get volume equivalent name for qualities that needs scaling
        /// </summary>
        public string VolumeEquivalent
        {
            get { return this.volumeEquivalent; }
            set { volumeEquivalent = value; }
        }

        /// <summary>
        /// Set/Get scdMin
        /// </summary>
        public double ScdMin
        {
            get
            {
                return this.scdMin;
            }
            set
            {
                scdMin = value; 
            }
        }

        /// <summary>
        /// Set/Get scdMax
        /// </summary>
        public double ScdMax
        {
            get { return this.scdMax; }
            set { scdMax = value; }
        }

        /// <summary>
        /// Set/Get WIDEMIN
        /// </summary>
        public double WideMin
        {
            get
            {
                return this.wideMin;
            }
            set
            {
                wideMin = value;
            }
        }

        /// <summary>
        /// Set/Get WIDEMAX
        /// </summary>
        public double WideMax
        {
            get
            {
                return this.wideMax;
            }
            set
            {
                wideMax = value;
            }
        }

        /// <summary>
        /// Set/Get WIDEMINTABLE
        /// </summary>
        public string WideMinTable
        {
            get
            {
                return this.wideMinTable;
            }
            set
            {
                wideMinTable = value;
            }
        }

        /// <summary>
        /// Set/Get WIDEMAXTABLE
        /// </summary>
        public string WideMaxTable
        {
            get
            {
                return this.wideMaxTable;
            }
            set
            {
                wideMaxTable = value;
            }
        }
    }
}
