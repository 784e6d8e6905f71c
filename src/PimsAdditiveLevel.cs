/*
 * Holds one named level of an additive with an amount and a susceptibility, both 1E+30 until set;
 * Clone copies the name and both values into a new object.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsAdditiveLevel
	{
		private string levelName;
		private double levelAmount;
		private double levelSuscep;

		/// <summary>
		/// The name is fixed here with no setter, so Clone has to pass it back through this
		/// constructor.
		/// </summary>
		public PimsAdditiveLevel(string name)
		{
			this.levelName = name;
			this.levelAmount = 1E+30;
			this.levelSuscep = 1E+30;

		}

		public PimsAdditiveLevel Clone()
		{
			PimsAdditiveLevel pLevel = new PimsAdditiveLevel(this.Name);
			pLevel.LevelAmount = this.LevelAmount;
			pLevel.LevelSuscep = this.LevelSuscep;

			return (pLevel);
		}

		#region INTERFACE

		public double LevelAmount
		{
			get
			{
				return (this.levelAmount);
			}
			set
			{
				this.levelAmount = value;
			}
		}

		public double LevelSuscep
		{
			get
			{
				return (this.levelSuscep);
			}
			set
			{
				this.levelSuscep = value;
			}
		}

		public string Name
		{
			get
			{
				return (this.levelName);
			}
		}
		#endregion
	}
}
