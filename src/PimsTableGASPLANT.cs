/*
 * Parses gas plant tags. Row tags become two user parts and column tags become a material, split
 * differently depending on whether the main model uses extended tags.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
  // internal PimsTableGASPLANT : PimsTableStandard
  internal class PimsTableGASPLANT : PimsTableStandard
  {
    public PimsTableGASPLANT( PimsModel Model, Array Data ) : base( Model, "GASPLANT", Data ) { }

    protected PimsTableGASPLANT() : base() { }

    public override PimsTable ReplicateTable( string replicaName )
    {
      m_Clone = new PimsTableGASPLANT();

      return base.ReplicateTable( replicaName );
    }

    public override void ParseRowColTags()
    {
      base.ParseRowColTags();

      if ( MainModel.Settings.ExtendedTags )
      {
        foreach ( PimsTableRow pRow in Rows )
        {
          // Extended mode takes the first two fields from the base parse, so each row needs at
          // least two.
          pRow.User.Add( pRow.Field[0] );
          pRow.User.Add( pRow.Field[1] );
        }
        foreach ( PimsTableColumn pColumn in Columns )
        {
          pColumn.Material.Add( pColumn.Field[0] );
        }
      }
      else
      {
        foreach ( PimsTableRow pRow in Rows )
        {
          // A row name is split after its third character, e.g. "ABCXYZ" gives fields and users
          // "ABC" and "XYZ"; names of three characters or fewer get no fields or users.
          if ( pRow.Name.Length > 3 )
          {
            pRow.Field.Add( pRow.Name.Substring( 0, 3 ) );
            pRow.Field.Add( pRow.Name.Substring( 3 ) );
            pRow.User.Add( pRow.Field[0] );
            pRow.User.Add( pRow.Field[1] );
          }
        }
        foreach ( PimsTableColumn pColumn in Columns )
        {
          pColumn.Field.Add( pColumn.Name );
          pColumn.Material.Add( pColumn.Field[0] );
        }
      }
    }
  }
}
