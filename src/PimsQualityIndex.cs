/*
 * Holds a named x-y table for a quality and interpolates in it through PimsModel.Interpolate,
 * forward from x to y or inverse from y to x. The arrays are allocated filled with zeros at
 * construction and filled in by callers through Xvalues and Yvalues.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsQualityIndex: PimsGlobalObject
	{
	
		private string qualityName;
		private int  nValues;
		private double[] xValues;
		private double[] yValues;

		#region INITIALIZATION

		public PimsQualityIndex (string name, string qname, int nval): base(name)
		{
			this.qualityName = qname;
			this.nValues = nval;
			// A count of zero or less leaves both arrays null.
			if(nval>0)
			{
				this.xValues = new double[nval];
				this.yValues = new double[nval];
				
			}
			return;
		}
		#endregion

		#region INTERFACE

		public string QualityName 
		{
			get 
			{
				return (this.qualityName);
			}
		
		}

		public int NValues
		{
			get
			{
				return(this.nValues);
			}
			set
			{
				this.nValues = value;
			}
		}

		public double[] Xvalues
		{
			get
			{
				return(this.xValues);
			}
		}

		public double[] Yvalues
		{
			get
			{
				return(this.yValues);
			}
		}

		public InterpolationResult InterpolateIndex(double dXval, out double dYval, 
										out double dYdX)
		{
			return PimsModel.Interpolate(this.xValues, this.yValues, nValues,
									dXval, out dYval, out dYdX);
		}
		
		public InterpolationResult InterpolateIndexInverse(double dYval, out double dXval, 
													out double dYdX)
		{
			// Swaps the two arrays, so the dYdX it reports is computed with y as the input and x
			// as the output.
			return PimsModel.Interpolate(this.yValues, this.xValues, nValues, dYval,
								out dXval, out dYdX);
		}
		#endregion
	}
}
