/*
 * Builds the table object for a table name. Each name in the switch gets a dedicated class, and
 * several names share one class. Any other name is checked against the model's submodel list, then
 * its assay-table list, and finally decided by the shape of the supplied data. The optional raw
 * cell array is handed to the chosen constructor unchanged.
 */
#region Using directives
using System;
using System.ServiceModel;
#endregion

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	// public PimsTableFactory
	public class PimsTableFactory
	{
		/// <summary>
		/// Returns a new table for PimsTableName using an exact, case-sensitive match. The explicit
		/// case labels are tested before the default checks, so a submodel or assay table that
		/// shares a listed name gets the listed class instead.
		/// </summary>
		public static PimsTable CreatePimsTable( PimsModel Model, String PimsTableName, Array Data = null )
		{
			switch ( PimsTableName )
			{
				// These names all map to one class, so the name is passed through to tell the
				// instances apart; the same holds for the other shared cases below.
				case "SHUTDOWN" :
				case "SEQUENCE" :
				case "STATTANK" :
				case "TRNSTIME" :
				case "TNK2TNK" :
				case "SKDSLICE" :
				case "SXSKDSRE" :
				case "SXSKDLNK" :
				case "PERCASE" :
				case "SERVERS" :
				case "EXPERT" :
				case "MSGSUP" :
				case "PARAOBJ" :
				case "DISPLAY" : return new PimsTableThirdNorm( Model, PimsTableName, Data );
				case "RECEIVE" :
				case "SHIP" : return new PimsTableRECEIVE( Model, PimsTableName, Data );
				case "DISABLE" : return new PimsTableDISABLE( Model, Data );
				case "BUY" : return new PimsTableBUY( Model, Data );
				case "SELL" : return new PimsTableSELL( Model, Data );
				case "UTILBUY" : return new PimsTableUTILBUY( Model, Data );
				case "UTILSEL" : return new PimsTableUTILSEL( Model, Data );
				case "BLENDS" : return new PimsTableBLENDS( Model, Data );
				case "UPOOL" : return new PimsTableUPOOL( Model, Data );
				case "SUBMODS" : return new PimsTableSUBMODS( Model, Data );
				case "ASSAYLIB" : return new PimsTableASSAYLIB( Model, Data );
				// ASSAYS also receives the name because the default branch builds this class for
				// every name in the model's assay table list.
				case "ASSAYS" : return new PimsTableASSAYS( Model, PimsTableName, Data );
				case "CRDCUTS" : return new PimsTableCRDCUTS( Model, Data );
				case "PERIODS" : return new PimsTablePERIODS( Model, Data );
				case "INDEX" : return new PimsTableINDEX( Model, Data );
				case "RFG" : return new PimsTableRFG( Model, Data );
				case "BLNSPEC" : return new PimsTableBLNSPEC( Model, Data );
				case "BLNMIX" : return new PimsTableBLNMIX( Model, Data );
				case "PGUESS" : return new PimsTablePGUESS( Model, Data );
				case "ALTTAGS" : return new PimsTableALTTAGS( Model, Data );
				case "GROUPS" : return new PimsTableGROUPS( Model, Data );
				case "BOUNDS" :
				case "XBOUNDS" : return new PimsTableBOUNDS( Model, PimsTableName, Data );
				case "CAPS" : return new PimsTableCAPS( Model, Data );
				case "CRDDISTL" : return new PimsTableCRDDISTL( Model, PimsTableName, Data );
				case "ATMDISTL" : return new PimsTableATMDISTL( Model, Data );
				case "VACDISTL" : return new PimsTableVACDISTL( Model, Data );
				case "INTERACT" : return new PimsTableINTERACT( Model, Data );
				case "PBONUS" : return new PimsTablePBONUS( Model, Data );
				case "PCALC" :
				case "PCALCB" : return new PimsTablePCALC( Model, PimsTableName, Data );
				case "PROCLIM" : return new PimsTablePROCLIM( Model, Data );
				case "VPOOL" : return new PimsTableVPOOL( Model, Data );
				case "WSPECS" : return new PimsTableWSPECS( Model, Data );
				case "UNITS" : return new PimsTableUNITS( Model, Data );
				case "SCALE" : return new PimsTableSCALE( Model, Data );
				case "REPORT" : return new PimsTableREPORT( Model, Data );
				case "BLNPROP" : return new PimsTableBLNPROP( Model, Data );
				case "NLPROP" : return new PimsTableNLPROP( Model, Data );
				case "NONLIN" : return new PimsTableNONLIN( Model, Data );
				case "SWING" : return new PimsTableSWING( Model, Data );
				case "NEWCUT" : return new PimsTableNEWCUT( Model, Data );
				case "CRDBLEND" : return new PimsTableCRDBLEND( Model, Data );
				case "CRDTANKS" : return new PimsTableCRDTANKS( Model, Data );
				case "CRDALLOC" : return new PimsTableCRDALLOC( Model, Data );
				case "ROWS" : return new PimsTableROWS( Model, Data );
				case "RATIO" : return new PimsTableRATIO( Model, Data );
				case "CRDPCALC" : return new PimsTableCRDPCALC( Model, Data );
				case "CRDQUAL" : return new PimsTableCRDQUAL( Model, Data );
				case "BLNCAP" : return new PimsTableBLNCAP( Model, Data );
				case "BLNTARG" : return new PimsTableBLNTARG( Model, Data );
				case "BLNMIP" : return new PimsTableBLNMIP( Model, Data );
				case "DINV" : return new PimsTableDINV( Model, Data );
				case "PINV" : return new PimsTablePINV( Model, Data );
				case "SUPPLY": return new PimsTableSUPPLY( Model, Data );
				case "GSUPPLY": return new PimsTableGSUPPLY( Model, Data );
				case "DEMAND" : return new PimsTableDEMAND( Model, Data );
				case "DEMALLOC" : return new PimsTableDEMALLOC( Model, Data );
				case "MODELS" : return new PimsTableMODELS( Model, Data );
				case "DEPOTS" : return new PimsTableDEPOTS( Model, Data );
				case "MODES" : return new PimsTableMODES( Model, Data );
				case "MARKETS" : return new PimsTableMARKETS( Model, Data );
				case "MARKTGRP" : return new PimsTableMARKTGRP( Model, Data );
				case "PLANTGRP" : return new PimsTablePLANTGRP( Model, Data );
				case "TRANSFER" : return new PimsTableTRANSFER( Model, Data );
				case "GASES" : return new PimsTableGASES( Model, Data );
				case "GASPLANT" : return new PimsTableGASPLANT( Model, Data );
				case "MIP" : return new PimsTableMIP( Model, Data );
				case "PSPAN" : return new PimsTablePSPAN( Model, Data );
				case "PBLNPER" : return new PimsTablePBLNPER( Model, Data );
				case "PBLNMIX" : return new PimsTablePBLNMIX( Model, Data );
				case "PBLNSPEC" : return new PimsTablePBLNSPEC( Model, Data );
				case "GBLNSPEC" : return new PimsTableGBLNSPEC( Model, Data );
				case "ACCUQUAL" : return new PimsTableACCUQUAL( Model, Data );
				case "TESTRUN" : return new PimsTableTESTRUN( Model, Data );
				case "NCRDCUTS" : return new PimsTableNCRDCUTS( Model, Data );
				case "NCUTPOOL" : return new PimsTableNCUTPOOL( Model, Data );
				case "MICROCUT" : return new PimsTableMICROCUT( Model, Data );
				case "ABML" : return new PimsTableABML( Model, Data );
				case "ABMLMAP" : return new PimsTableABMLMAP( Model, Data );
				case "ABMLOPT" : return new PimsTableABMLOPT( Model, Data );
				case "ABMLSUBF" : return new PimsTableABMLSUBF( Model, Data );
				case "NCRDROWS" : return new PimsTableNCRDROWS( Model, Data );
				default:
					{
						// The submodel check runs before the assay check, so a name present in
						// both lists becomes a submodel table.
						if ( Model.Submodels.Contains( PimsTableName ) )
							return new PimsTableSubmodel( Model, PimsTableName, Data );

						if ( Model.Tags.AssayTableList.Contains( PimsTableName ) )
							return new PimsTableASSAYS( Model, PimsTableName, Data );

						// A two-dimensional array becomes a standard table only with more than one
						// row and more than one column: a 3x4 array qualifies, while a 1x4 array
						// falls through to the plain table below. The cast expects reference-type
						// elements. A null array instead asks the model for a custom table.
						if ( Data != null && Data.Rank == 2 )
						{
							Object[,] Data2D = ( Object[,] )Data;
							if ( Data2D.GetLength( 0 ) > 1 && Data2D.GetLength( 1 ) > 1 )
								return new PimsTableStandard( Model, PimsTableName, Data );
						}
						else if ( Data == null )
							return Model.CreateCustomTable( PimsTableName );

						// Reached when Data is non-null but not two-dimensional, or has a
						// dimension of 1 or less; the data is not passed to this table.
						return new PimsTable( Model, PimsTableName );
					}
			}
		}
	}
}
