using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	///	Implementation of the ALTTAGS table.
	/// </summary>
    public class PimsTableALTTAGS : PimsTableStandard
    {

        public PimsTableALTTAGS(PimsModel Model, System.Array Data)
            : base(Model, "ALTTAGS", Data)
        {
        }

        protected PimsTableALTTAGS()
        { }
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableALTTAGS();
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);

            // Extended tags already have the parsed tags.
            if (!MainModel.Settings.ExtendedTags)
            {
                pRow.Field.Add(pRow.Name);
            }

            // The material set gets the alternate tag first and then the row text, which names the
            // real tag.
            pRow.Material.Add(pRow.Field[0]);
            pRow.Material.Add(pRow.Text);
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            // Extended tags already have the parsed tags.
            if (!MainModel.Settings.ExtendedTags)
            {
                pCol.Field.Add(pCol.Name);
            }
        }


        /// <summary>
        /// Left empty because global tags for this table are registered in Validate, after the base
        /// validation has run.
        /// </summary>
        protected override void AddGlobalTags()
        {
            // Adding alttags to the global table needs to be processed in Validate later.
        }

        /// <summary>
        /// Validate the ALTTAGS table.  This is the custom validate that needs to be
        /// in all of PimsTableXxx.Validate() method implementation.  The Base Validate will
        /// validate table against its core ID based validate engine.
        /// Global tags needs to be setup (added to the ModelData.Tags) in this validate method after the
        /// ID based validation.
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            bool valStatus = base.Validate();

            // A table with no rows and no columns has nothing more to check.
            if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
                return valStatus;

            foreach (PimsTableRow tableRow in this.Rows)
            {
                // An alternate tag whose target is itself a row of this table is rejected with
                // IDS_E118_1.
                PimsTableRow pRow = Rows[tableRow.Text];
                if (pRow != null)
                {
                    valStatus = false;
                    PimsMessage pims = new PimsMessage("IDS_E118_1", new String[]{this.TableName}, tableRow.Name,"", new String[] { tableRow.Text, tableRow.Text });
                    PimsSession.Singleton.PimsMessages.Add(pims);
                }

                else
                {
                    // Materials are tried first and then utilities; a target that is neither is
                    // reported with IDS_E118. Each valid alternate is added both to the owner's
                    // list and to the model's tag registry.
                    PimsMaterial pMat = m_ParentModel.Tags.Materials(tableRow.Text);
                    if (pMat != null)
                    {
                        pMat.AltTagList.Add(tableRow.Field[0]);
                        m_ParentModel.Tags.AddAltMatTag(tableRow.Field[0], pMat);
                    }
                    else
                    {
                        PimsUtility pUtl = m_ParentModel.Tags.Utilities(tableRow.Text);
                        if (pUtl != null)
                        {
                          pUtl.AltTagList.Add(tableRow.Field[0]);
                        m_ParentModel.Tags.AddAltUtlTag(tableRow.Field[0], pUtl);
                    }
                        else
                        {
                            valStatus = false;
                            PimsMessage pims = new PimsMessage("IDS_E118", new String[]{this.TableName}, tableRow.Name,"", new String[] { tableRow.Text, tableRow.Text });
                            PimsSession.Singleton.PimsMessages.Add(pims);
                        }
                    }


                }
            }

            return valStatus;
        }




    }
}
