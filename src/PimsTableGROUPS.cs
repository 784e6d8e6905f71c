/*
 * Defines groups of materials or utilities for the model's tags and matrix. Tag parsing splits
 * each row into a group name (User) and an optional plant, and each column into a member and an
 * optional plant. Validate builds PimsGroup objects, types and classifies them by usage, numbers
 * them, attaches blend specs and mirrors plant groups into the global model. Generate then adds
 * member purchase or sale variables to each balanced group's equations, finding groups by row
 * name, so it depends on the groups Validate registered.
 */
using System;
using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	// public PimsTableGROUPS : PimsTableStandard
	public class PimsTableGROUPS : PimsTableStandard
	{
		public PimsTableGROUPS( PimsModel Model, Array Data )
			: base( Model, "GROUPS", Data )
		{
		}

		protected PimsTableGROUPS()
			: base()
		{
		}

		public override PimsTable ReplicateTable( string replicaName )
		{
			m_Clone = new PimsTableGROUPS();

			return base.ReplicateTable( replicaName );
		}

		/// <summary>
		/// Only the GROUP key is a system column; systemColumnKeys maps its model-specific text to
		/// the numeric code that ParseColumnTag stores.
		/// </summary>
		public override void LoadSystemKeys()
		{
			ArrayList systemKeys = new ArrayList();
			systemKeys.Add( ( int )RowType.GROUP );
			foreach ( int key in systemKeys )
				systemColumnKeys.Add( Model.Keys[key], key );
		}

		public override void ParseRowTag( PimsTableRow pRow ) //Override
		{
			base.ParseRowTag( pRow );
			// With extended tags the base parse supplies the fields: the first is the group and an
			// optional second is the plant.
			if ( Model.Settings.ExtendedTags )
			{
				pRow.User.Add( pRow.Field[0] );
				if ( pRow.Field.Count > 1 )
					pRow.Plant.Add( pRow.Field[1] );

				return;
			}
			// Without extended tags a name longer than three characters splits there, e.g.
			// "GR1P01" gives User "GR1" and Plant "P01"; a shorter name is the User alone, with no
			// plant.
			if ( pRow.Name.Length <= 3 )
				pRow.Field.Add( pRow.Name );
			else
			{
				pRow.Field.Add( pRow.Name.Substring( 0, 3 ) );
				pRow.Field.Add( pRow.Name.Substring( 3 ) );
				pRow.Plant.Add( pRow.Field[1] );
			}
			pRow.User.Add( pRow.Field[0] );
		}

		public override void ParseColumnTag( PimsTableColumn pCol ) //Override
		{
			base.ParseColumnTag( pCol );
			if ( Model.Settings.ExtendedTags )
			{
				// The GROUP system column holds group numbers, not a member, so it gets no User or
				// Plant tag.
				if ( systemColumnKeys.ContainsKey( pCol.Name ) )
				{
					pCol.SystemKey.Value = pCol.Name;
					pCol.ColumnTypeCode = ( int )systemColumnKeys[pCol.SystemKey.Value];
					pCol.Field.Add( pCol.Name );
					return;
				}
				pCol.User.Add( pCol.Field[0] );
				if ( pCol.Field.Count > 1 )
					pCol.Plant.Add( pCol.Field[1] );

				return;
			}
			if ( systemColumnKeys.ContainsKey( pCol.Name ) )
			{
				pCol.SystemKey.Value = pCol.Name;
				pCol.ColumnTypeCode = ( int )systemColumnKeys[pCol.SystemKey.Value];
				pCol.Field.Add( pCol.Name );
				return;
			}
			if ( pCol.Name.Length <= 3 )
				pCol.Field.Add( pCol.Name );
			else
			{
				pCol.Field.Add( pCol.Name.Substring( 0, 3 ) );
				pCol.Field.Add( pCol.Name.Substring( 3 ) );
				pCol.Plant.Add( pCol.Field[1] );
			}
			pCol.User.Add( pCol.Field[0] );
		}

		public override void DisableMaterial( String disabledTag ) //Override
		{
			// Only columns are checked. A matching column is recorded once in
			// disabledColCollection, but a warning is posted for every match.
			foreach ( PimsTableColumn pCol in Columns )
			{
				if ( pCol.Name == disabledTag )
				{
					if ( disabledColCollection[pCol.Name] == null )
						disabledColCollection.Add( pCol );
					PimsMessage pMsg = new PimsMessage( "IDS_W023_1",
																							new string[] {
                              TableName
			                      },
																							"",
																							pCol.Name,
																							new string[] {
                           disabledTag, pCol.Name, TableName
			                  }
																	 );
					PimsSession.Singleton.PimsMessages.Add( pMsg );
				}
			}
		}

		public bool IsMaterialTable( String sTable )
		{
			// True only for these ten table names; Validate and RemoveMaterial use it to decide
			// whether a material may double as a group name.
			if ( sTable != "BUY" && sTable != "SELL" && sTable != "SUPPLY" && sTable != "GSUPPLY" && sTable != "PINV" && sTable != "DINV" && sTable != "BLNSPEC" && sTable != "CRDRCPT" && sTable != "ROWS" && sTable != "ROWSORG" )
				return false;
			return true;
		}

		public override bool Validate()
		{
			int tempGroupNumber = 1;
			PimsSpec pSpec;
			String tableName;
			bool eflag;
			// Errors below clear vflag but do not stop the loops, so every row is checked and all
			// messages are posted in one pass.
			bool vflag = base.Validate();
			if ( ( this.Rows.RowList.Count == 0 ) && ( this.Columns.ColumnList.Count == 0 ) )
				return vflag;

			ArrayList addRows = new ArrayList();
			// In the global model, a plant-less group row is expanded unless its material also
			// appears in a non-material table. Each main-model SUPPLY row with that material and a
			// plant, and not already a row here, is queued once.
			if ( Model.IsGlobal )
			{
				foreach ( PimsTableRow pRow in this.Rows )
				{
					eflag = false;
					PimsMaterial pMat = this.Model.Tags.Materials( ( String )pRow.User );
					if ( pMat != null )
						foreach ( String tableRefRow in pMat.TableReferenceList )
						{
							tableName = tableRefRow;
							if ( !IsMaterialTable( tableRefRow ) )
							{
								eflag = true;
								break;
							}
						}
					if ( ! eflag && pRow.Plant.Value == null && pRow.User.Value != null ) // SUPPLY Type Only
					{
						foreach ( PimsTableRow otherRow in MainModel.SUPPLY.Rows )
							if ( otherRow.Material.Value == pRow.User.Value && otherRow.Plant.Value != null && this.Rows[otherRow.Name] == null && !addRows.Contains( otherRow.Name ) ) addRows.Add( otherRow.Name );
					}
				}
			}

			// Each queued row is added and filled from the row named by its parsed User. Every
			// filled cell except the GROUP number is copied, so the plant-specific row gets the
			// same members.
			foreach ( string add in addRows )
			{
				PimsTableRow newRow = this.AddRow( add );
				PimsTableRow originRow = this.Rows[newRow.User.Value];
				if ( originRow != null )
				{
					foreach ( PimsTableColumn col in originRow.SparseColumnEntries )
					{
						if ( col.Name != Model.Keys[( int )RowType.GROUP] )
							newRow[col] = originRow[col];
					}
				}
			}


			foreach ( PimsTableRow pRow in this.Rows )
			{
				eflag = false;
				tableName = "";
				PimsModel targetModel = this.Model;
				// The row's User is checked as a material, then as a utility, then (global model
				// only) as a material in a child model; matTableList collects the tables that name
				// appears in, for usage classification.
				PimsMaterial pMat = this.Model.Tags.Materials( ( String )pRow.User );
				ArrayList matTableList = new ArrayList();

				if ( pMat != null )
				{
					foreach ( String tableRefRow in pMat.TableReferenceList )
					{
						tableName = tableRefRow;
						if ( !IsMaterialTable( tableRefRow ) )
						{
							eflag = true;
							break;
						}
						matTableList.Add( tableName );
					}
					// A material referenced by any other table cannot be a group name: IDS_E074
					// names the first offending table and the row is skipped.
					if ( eflag )
					{
						vflag = false;
						PimsMessage pMsg = new PimsMessage( "IDS_E074",
							   new string[] { tableName },
							   pRow.Name,
							   "",
							   new string[] { pRow.Name }
						);
						PimsSession.Singleton.PimsMessages.Add( pMsg );
						continue;
					}
					pMat.IsGroup = true;
				}
				else
				{
					PimsUtility pUtility = this.Model.Tags.Utilities( ( String )pRow.User );
					if ( pUtility != null )
					{
						foreach ( String tableRefRow in pUtility.TableReferenceList )
						{
							tableName = tableRefRow;
							if ( tableRefRow != "UTILBUY" && tableRefRow != "UTILSEL" )
							{
								eflag = true;
								break;
							}
							matTableList.Add( tableName );
						}
						if ( eflag )
						{
							vflag = false;
							PimsMessage pMsg = new PimsMessage( "IDS_E074",
								   new string[] { tableName },
								   pRow.Name,
								   "",
								   new string[] { pRow.Name }
							);
							PimsSession.Singleton.PimsMessages.Add( pMsg );
							continue;
						}
						// A validated utility of this name is removed from the utility tags;
						// materials are instead flagged here and handled in bulk at the end.
						this.Model.Tags.RemoveUtility( ( String )pRow.User );
					}
					else
					{
						if ( this.Model.IsGlobal ) //find material in child model 
						{
							// The first child model that defines the material supplies its table
							// references; later child models are not searched.
							foreach ( PimsModel childModel in this.Model.Tags.ModelTagList )
							{
								pMat = childModel.Tags.Materials( ( String )pRow.User );
								if ( pMat != null )
								{
									foreach ( String tableRefRow in pMat.TableReferenceList )
									{
										matTableList.Add( tableRefRow );
									}
									break;
								}
							}
						}
					}

				}

				// Plant rows are skipped without a message outside the global model. Otherwise the
				// plant selects the model whose tags receive the group. If the plant names no
				// model and no depot, a row name found in SUPPLY or GSUPPLY raises IDS_E681; in
				// other cases the group stays in this model.
				if ( pRow.Plant.Value != null ) // currently only material group
				{
					if ( ! this.Model.IsGlobal ) //empty value only valid for global model
						continue;
					// plant group
					targetModel = this.Model.Tags.Models( pRow.Plant.Value );
					if ( targetModel == null ) //is depot?
					{
						PimsDepot depot = this.Model.Tags.Depots( pRow.Plant.Value );
						if ( depot == null )
						{
							PimsTableRow supplyRow = this.MainModel.SUPPLY.Rows[pRow.Name];
							PimsTableRow globalSupplyRow = this.MainModel.GSUPPLY.Rows[pRow.Name];

							if ( supplyRow != null || globalSupplyRow != null )
							{
								vflag = false;
								PimsMessage pMsg = new PimsMessage( "IDS_E681",
								   new string[] { tableName, "MODELS" },
								   pRow.Name,
								   "",
								   new string[] { pRow.User, pRow.Plant }
								);
								PimsSession.Singleton.PimsMessages.Add( pMsg );
								continue;
							}
						}
						targetModel = this.Model; //for supply only
					}
				}
				//group
				PimsGroup pGroup;
				// A global plant group is named from User and Plant joined by nameConcat, so one
				// User can form a separate group per plant.
				if ( this.Model.IsGlobal && pRow.Plant.Value != null )
					pGroup = targetModel.Tags.AddGroup( this.Model.nameConcat( pRow.User, pRow.Plant.Value ) );
				else
					pGroup = targetModel.Tags.AddGroup( pRow.User );

				if ( pRow.Plant.Value != null )
					pGroup.PlantTag = pRow.Plant.Value;

				//group usage
				GroupUsage groupUsage = GroupUsage.Unknown;
				// The first table sets the usage, or Supply when the group name exceeds three
				// characters; later tables only override PInv or DInv. E.g. for group "ABC", PINV
				// then BUY ends as Buy, and BUY then PINV also stays Buy.
				foreach ( String targetTable in matTableList )
				{
					switch ( targetTable )
					{
						case "BUY":
						case "CRDRCPT":
							groupUsage = GroupUsage.Buy;
							break;
						case "SELL":
							groupUsage = GroupUsage.Sell;
							break;
						case "UTILBUY":
							groupUsage = GroupUsage.UtilBuy;
							break;
						case "UTILSEL":
							groupUsage = GroupUsage.UtilSel;
							break;
						case "BLNSPEC":
							groupUsage = GroupUsage.BlnSpec;
							break;
						case "PINV":
							groupUsage = GroupUsage.PInv;
							break;
						case "DINV":
							groupUsage = GroupUsage.DInv;
							break;
						case "SUPPLY":
							groupUsage = GroupUsage.Supply;
							break;
						case "GSUPPLY":
							groupUsage = GroupUsage.GSupply;
							break;
						case "DEMAND":
							groupUsage = GroupUsage.Demand;
							break;
						default:
							groupUsage = GroupUsage.Unknown;
							break;
					}
					{
						if ( pGroup.GrpUsage == GroupUsage.Unknown )
						{
							if ( pGroup.Name.Length > 3 ) //default: supply
								pGroup.GrpUsage = GroupUsage.Supply;
							else pGroup.GrpUsage = groupUsage;
						}
						else
							if ( pGroup.GrpUsage == GroupUsage.PInv || pGroup.GrpUsage == GroupUsage.DInv ) pGroup.GrpUsage = groupUsage;
					}
				}
				// With no usage yet, membership in other tables decides and later checks win. In
				// the global model this gives DInv over Demand over GSupply over Supply, matching
				// Field[0] for SUPPLY, DEMAND and DINV and the row name for GSUPPLY. Elsewhere
				// PINV wins, then UTILSEL, UTILBUY, SELL and BUY. No match leaves the usage
				// Unknown.
				if ( pGroup.GrpUsage == GroupUsage.Unknown )
				{
					if ( this.Model.IsGlobal )
					{
						foreach ( PimsTableRow gTableRow in this.Model.SUPPLY.Rows.RowList )
						{
							if ( gTableRow.Field[0] == pRow.Name )
							{
								groupUsage = GroupUsage.Supply;
								break;
							}
						}
						if ( this.Model.GSUPPLY.Rows[pRow.Name] != null )
						{
							groupUsage = GroupUsage.GSupply;
						}
						foreach ( PimsTableRow gTableRow in this.Model.DEMAND.Rows.RowList )
						{
							if ( gTableRow.Field[0] == pRow.Name )
							{
								groupUsage = GroupUsage.Demand;
								break;
							}
						}
						foreach ( PimsTableRow gTableRow in this.Model.DINV.Rows.RowList )
						{
							if ( gTableRow.Field[0] == pRow.Name )
							{
								groupUsage = GroupUsage.DInv;
								break;
							}
						}
					}
					else
					{
						if ( this.Model.BUY.Rows[pRow.Name] != null ) groupUsage = GroupUsage.Buy;
						if ( this.Model.SELL.Rows[pRow.Name] != null ) groupUsage = GroupUsage.Sell;
						if ( this.Model.UTILBUY.Rows[pRow.Name] != null ) groupUsage = GroupUsage.UtilBuy;
						if ( this.Model.UTILSEL.Rows[pRow.Name] != null ) groupUsage = GroupUsage.UtilSel;
						if ( this.Model.PINV.Rows[pRow.Name] != null ) groupUsage = GroupUsage.PInv;
					}
					pGroup.GrpUsage = groupUsage;
				}

				foreach ( PimsTableColumn pCol in this.Columns )
				{
					// Each filled cell is either the group number (GROUP column) or marks its
					// column as a member.
					if ( pRow[pCol] == PimsTable.EMPTYVAL )
						continue;
					if ( pCol.Name == "GROUP" )
					{
						pGroup.GroupNumber = ( int )pRow[pCol];
					}
					else
					{
						PimsMaterial pMaterial = this.Model.Tags.Materials( pCol.Field[0] );
						// A member whose plant differs from the row's is skipped when the row has
						// a plant. For a plant-less row it is skipped only if another filled
						// column has a different plant: members X01P1 and Y01P1 are kept, while
						// X01P1 and Y01P2 are both skipped.
						if ( pCol.Field[1] != null && pCol.Field[1] != pRow.Plant.Value ) // for invalid plant
						{
							bool valid = false;
							if ( pRow.Plant.Value == null ) //supply does not have plant
							{
								for ( int i = 0; i < Columns.ColumnList.Count; i++ )
								{
									PimsTableColumn pCol2 = ( PimsTableColumn )Columns.ColumnList[i];
									if ( pCol != pCol2 && pRow[pCol2] != PimsTable.EMPTYVAL && pCol2.Field[1] != null && pCol2.Field[1] != pCol.Field[1] )
									{
										valid = true;
										break;
									}
								}
							}
							else //model / depot has plant
								valid = true;
							if ( valid == true ) continue;
						}
						if ( pMaterial != null )
						{
							// A group holds one kind of member; adding a material to a utility
							// group, or the reverse, raises IDS_E078 and clears the result.
							if ( pGroup.GrpType == GroupType.Unknown || pGroup.GrpType == GroupType.Material )
							{
								pGroup.GrpType = GroupType.Material;
								if ( pCol.Plant.Value != null ) //plant related material
									pMaterial.PlantTag = pCol.Plant.Value;
								if ( !pGroup.MemberList.Contains( pMaterial ) )
									pGroup.MemberList.Add( pMaterial );
							}
							else
							{
								vflag = false;
								PimsMessage pMsg = new PimsMessage( "IDS_E078", new string[] { },
								  pRow.Name,
								  pCol.Name,
								  new string[] { pRow.Name } );
								PimsSession.Singleton.PimsMessages.Add( pMsg );
							}
						}
						else
						{
							// For a global plant group, a member that is not a global material is
							// looked up in the plant's model; if it is found there, the utility
							// check is skipped.
							if ( pGroup.PlantTag != null && Model.IsGlobal && targetModel != Model )
							{
								pMaterial = targetModel.Tags.Materials( pCol.Field[0] );
								if ( pMaterial != null )
								{
									if ( pGroup.GrpType == GroupType.Unknown || pGroup.GrpType == GroupType.Material )
									{
										pGroup.GrpType = GroupType.Material;
										if ( pGroup.MemberList.Contains( pMaterial ) )
											continue;
										pGroup.MemberList.Add( pMaterial );
									}
									else
									{
										vflag = false;
										PimsMessage pMsg = new PimsMessage( "IDS_E078", new string[] { },
										  pRow.Name,
										  pCol.Name,
										  new string[] { pRow.Name } );
										PimsSession.Singleton.PimsMessages.Add( pMsg );
									}
									continue;
								}
							}
							PimsUtility pUtility = this.Model.Tags.Utilities( pCol.Field[0] );
							if ( pUtility != null )
							{
								if ( pGroup.GrpType == GroupType.Unknown || pGroup.GrpType == GroupType.Utility )
								{
									pGroup.GrpType = GroupType.Utility;
									// Utility members, unlike materials, are added without a
									// duplicate check.
									pGroup.MemberList.Add( pUtility );
								}
								else
								{
									vflag = false;
									PimsMessage pMsg = new PimsMessage( "IDS_E078", new string[] { },
									  pRow.Name,
									  pCol.Name,
									  new string[] { pRow.Name } );
									PimsSession.Singleton.PimsMessages.Add( pMsg );
								}
							}
						}
					}
				}
				// -99 means no GROUP cell set a number; such groups are numbered 1, 2, ... in row
				// order within this call.
				if ( pGroup.GroupNumber == -99 )
					pGroup.GroupNumber = tempGroupNumber++;

				//Group Spec
				PimsTableColumn pCol1 = this.Model.BLNSPEC.Columns[pGroup.Name];
				// If BLNSPEC has a column named after the group, each filled Min or BStMin row
				// becomes a group spec keyed by its quality and first field. The cell value is
				// stored per period, using "none" when the row has no period.
				if ( pCol1 != null )
				{
					foreach ( PimsTableRow bRow in this.Model.BLNSPEC.Rows )
					{
						if ( bRow[pCol1] != PimsTable.EMPTYVAL )
						{
							if ( bRow.RowTypeCode == ( int )RowType.Min || bRow.RowTypeCode == ( int )RowType.BStMin )
							{
								pSpec = pGroup.AddSpec( ( string )bRow.Quality, bRow.Field[0] );
								string pPeriod;
								if ( bRow.Period.Value == null )
								{
									pPeriod = "none";
								}
								else
									pPeriod = bRow.Period.Value;
								pSpec.SpecPeriods.Add( new PimsSpecPeriod( pPeriod, bRow[pCol1] ) );
							}
						}
					}
				}

				//alias to PlantModel
				if ( pGroup == null || pGroup.MemberList.Count != 0 )
				{
					// A non-empty plant group created in another model is mirrored by a same-named
					// group in this global model, with the plant, type, usage and members copied.
					if ( pGroup.PlantTag != null && Model.IsGlobal && targetModel != Model ) // global, deficit
					{
						PimsGroup pNewGroup = Model.Tags.AddGroup( pGroup.Name );
						pNewGroup.PlantTag = pGroup.PlantTag;
						pNewGroup.GrpType = pGroup.GrpType;
						pNewGroup.GrpUsage = pGroup.GrpUsage;
						foreach ( PimsGlobalObject pObj in pGroup.MemberList )
							pNewGroup.MemberList.Add( pObj );
					}
				}
			}
			// Every row's User material is flagged as a group, including rows skipped by the
			// errors above, before RemoveGroupMaterial runs on the model's tags.
			foreach ( PimsTableRow pRow in this.Rows )
			{
				PimsMaterial pMaterial1 = this.Model.Tags.Materials( ( String )pRow.User );
				if ( pMaterial1 != null )
				{
					pMaterial1.IsGroup = true;
				}
			}
			this.Model.Tags.RemoveGroupMaterial();

			return vflag;
		}

		/// <summary>
		/// Runs only for the global model. Each material named by a row's User is removed from
		/// localModel's tags, unless it appears in a non-material table; then IDS_E074 is posted
		/// and the material stays.
		/// </summary>
		public void RemoveMaterial( PimsModel localModel )
		{
			if ( ! this.Model.IsGlobal )
				return;
			if ( ( this.Rows.RowList.Count == 0 ) && ( this.Columns.ColumnList.Count == 0 ) )
				return;
			bool eflag;
			String tableName;
			foreach ( PimsTableRow pRow in this.Rows )
			{
				eflag = false;
				tableName = "";
				PimsMaterial pMat = localModel.Tags.Materials( ( String )pRow.User );
				ArrayList matTableList = new ArrayList();

				if ( pMat != null )
				{
					foreach ( String tableRefRow in pMat.TableReferenceList )
					{
						tableName = tableRefRow;
						if ( !IsMaterialTable( tableRefRow ) )
						{
							eflag = true;
							break;
						}
					}
					if ( eflag )
					{
						PimsMessage pMsg = new PimsMessage( "IDS_E074",
							   new string[] { tableName },
							   pRow.Name,
							   "",
							   new string[] { pRow.Name }
						);
						PimsSession.Singleton.PimsMessages.Add( pMsg );
					}
					else
						localModel.Tags.RemoveMaterial( ( String )pRow.User );
				}
			}
		}


		public override bool Generate()
		{
			// The global main model adds nothing and skips the base generation as well.
			if ( Model.IsGlobal && Model == Model.MainModel )
				return true;

			string matRowName;
			Belnelia.SupplyChain.PIMS.ManagedXLP.XLPEquation pEqn;
			Belnelia.SupplyChain.PIMS.ManagedXLP.XLPVariable pVar;
			bool vflag = base.Generate();
			if ( ( this.Rows.RowList.Count == 0 ) && ( this.Columns.ColumnList.Count == 0 ) )
				return vflag;
			foreach ( PimsTableRow pRow in this.Rows )
			{
				// Groups are looked up by row name. A row whose group is missing or not balanced
				// for this model adds nothing, and when the main model is global, Buy and Sell
				// groups are excluded.
				PimsGroup pGroup = Model.Tags.Groups( pRow.Name );
				if ( pGroup != null )
					if ( pGroup.IsBalanced( Model ) )
					{
						if ( !Model.MainModel.IsGlobal || (pGroup.GrpUsage != GroupUsage.Buy && pGroup.GrpUsage != GroupUsage.Sell) )
						{
							int periodIndex = 0;
							foreach ( PimsPeriod pPeri in Model.Tags.PeriodTagList )
							{
								int count = 0;
								foreach ( PimsTableColumn pCol in pRow.SparseColumnEntries )
								{
									// The variable name chains the member column name, the period
									// name (periodic models only) and the model name. E.g. member
									// "ABC", period "1" and model "M" give nameConcat of "ABC" and
									// "1", then of that and "M", finally prefixed with PURC or
									// SELL.
									matRowName = pCol.Name;
									if ( Model.IsPeriodic )
										matRowName = Model.nameConcat( matRowName, pPeri.Name );
									matRowName = Model.nameConcat( matRowName, Model.Name );

									PimsMaterial pMat = Model.Tags.Materials( pCol.Name );
									PimsUtility pUtil = Model.Tags.Utilities( pCol.Name );

									if ( pMat != null || pUtil != null )
									{
										PimsTableRow targetRow;
										PimsTable targetTable;
										string purcSale;

										// Buy-side usages create PURC variables and sell-side
										// usages SELL; any other usage skips the column.
										switch ( pGroup.GrpUsage )
										{
											case GroupUsage.Buy:
												targetTable = this.Model.GetTable( "BUY" );
												purcSale = "PURC";
												break;
											case GroupUsage.Sell:
												targetTable = this.Model.GetTable( "SELL" );
												purcSale = "SELL";
												break;
											case GroupUsage.UtilBuy:
												targetTable = this.Model.GetTable( "UTILBUY" );
												purcSale = "PURC";
												break;
											case GroupUsage.UtilSel:
												targetTable = this.Model.GetTable( "UTILSEL" );
												purcSale = "SELL";
												break;
											default:
												continue;
										}

										targetRow = targetTable.Rows[pCol.Name];
										// A member gets coefficient -1 in the period's balance
										// equation only if its row exists in the target table and
										// its own GROUP cell is neither this group's number nor
										// 99.
										if ( targetRow != null && targetRow["GROUP"] != pGroup.GroupNumber && targetRow["GROUP"] != 99 )
										{
											pEqn = pGroup.GetBalanceEqn( Model, periodIndex );
											pVar = Model.pXLP.MakeAddReturnVariable( Model.nameConcat( purcSale, matRowName ) );
											Model.NewXLPLinearNonZero( pEqn, pVar, -1 );
											count++;
										}
									}
								}
								// When no member was added, the period's balance equation is still
								// requested from the group.
								if ( count == 0 ) //no material on the table
								{
									pEqn = pGroup.GetBalanceEqn( Model, periodIndex );
								}
								periodIndex++;
							}
						}
					}
			}
			return vflag;
		}
	}
}
