/*
 * Loads the gas table. Parsing copies each row's first field into its Material tag, and global tag
 * registration then adds each such material to the parent model's tags with IsGas set.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	// public PimsTableGASES : PimsTableStandard
	public class PimsTableGASES : PimsTableStandard
	{
		public PimsTableGASES( PimsModel Model, Array Data )
			: base( Model, "GASES", Data )
		{
		}

		protected PimsTableGASES()
			: base()
		{
		}

		public override PimsTable ReplicateTable( string replicaName )
		{
			m_Clone = new PimsTableGASES();

			return base.ReplicateTable( replicaName );
		}

		public override void ParseRowColTags()
		{
			base.ParseRowColTags();
			if ( !MainModel.Settings.ExtendedTags )
			{
				foreach ( PimsTableRow pRow in Rows )
				{
					pRow.Field.Add( pRow.Name );
				}
			}
			foreach ( PimsTableRow pRow in Rows )
			{
				// Without extended tags the row name was just appended as a field, so Field[0]
				// exists; with extended tags it comes from the base parse.
				pRow.Material.Value = pRow.Field[0];
			}
		}

		protected override void AddGlobalTags()
		{
			foreach ( PimsTableRow pRow in Rows )
			{
				foreach ( string material in pRow.Material )
				{
					PimsMaterial mat = m_ParentModel.Tags.AddMaterial( material, this, ( Model.Settings.FIXBAL || MainModel.Settings.FIXBAL ) );
					if ( mat != null )
						mat.IsGas = true;
				}
			}
		}
	}
}
