/*
 * Defines two table readers. The MODELS table registers one child model per row: its ReportModel
 * flag is set from REPMOD and its CaseModel from MODETYP, and Validate checks that short-format
 * plant codes are one character long. The MODES table registers one mode per row, named by its
 * first field and described by the row text. Both tables append the row name as a field in short
 * tag format before reading Field[0].
 */
using System;
using System.Collections;

using Belnelia.SupplyChain.PIMS.ManagedLIB;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// PIMSModel MODELS table
	/// </summary>
	public class PimsTableMODELS : PimsTableStandard
    {
        #region Constructors/Destructor

        public PimsTableMODELS(PimsModel Model, Array Data)
            : base(Model, "MODELS", Data)
        {
            // The constructor calls AddGlobalTags right away, so child models are registered as
            // soon as the table is built.
            AddGlobalTags();
        }

        protected PimsTableMODELS()
        {
        }
        #endregion

        /// <summary>
        /// ReplicateTable will clone this instance.
        /// </summary>
        /// <returns></returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // Sets m_Clone to an empty PimsTableMODELS before the base class copies the table
            // under replicaName.
            m_Clone = new PimsTableMODELS();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Executed after Rows and Columns exist
        /// </summary>
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            
            // In short data format the rows are collections of Models on one row so the key field (file is read sequentially by row
            // ) should be of that file item...don't add it automatically
            if (!Model.Settings.ExtendedTags)
            {
                // In short format the row and column names become the first fields; with extended
                // tags the base parse has already supplied them.
                foreach (PimsTableRow row in Rows)
                {
                    row.Field.Add(row.Name);
                }
                foreach (PimsTableColumn column in Columns)
                {
                    column.Field.Add(column.Name);
                }
            }

            foreach (PimsTableRow row in Rows)
            {
                // Every row's plant code is its Field[0]; Validate checks its length and
                // AddGlobalTags passes it to AddModel.
                row.Plant.Value = row.Field[0];
            }
            foreach (PimsTableColumn column in Columns)
            {
                // Only REPMOD and MODETYP columns get a type code, and that code is what
                // AddGlobalTags switches on.
                if (systemColumnKeys.ContainsKey(column.Field[0]))
                {
                    column.SystemKey.Value = column.Field.Value;
                    column.ColumnTypeCode = (int)systemColumnKeys[column.Field[0]];                    
                }
            }                    
        }

        /// <summary>
        /// Use the PimsModel.Keys matrix, systemKeys will contain the index of these values
        /// </summary>
        public override void LoadSystemKeys()
        {
            // Registers exactly two system columns, mapping each key text to its index.
            ArrayList systemKeys = new ArrayList();

            systemKeys.Add((int)PimsModel.Key.MODELS_REPMOD);
            systemKeys.Add((int)PimsModel.Key.MODELS_MODETYP);

            foreach (int key in systemKeys)
            {
                systemColumnKeys.Add(Model.Keys[key], key);
            }
        }

		protected override void AddGlobalTags()
        {
            foreach (PimsTableRow row in Rows)
            {
                // Each row registers a model with ReportModel true and CaseModel 0 by default; the
                // columns below may change these values.
                PimsModel model = Model.Tags.AddModel(Model, row.Plant.Value, row.Text, this);
                model.ReportModel = true;
                model.CaseModel = 0;
                
                foreach(PimsTableColumn column in Columns)
                {
                    double val;
                    switch (column.ColumnTypeCode)
					{
						case (int)PimsModel.Key.MODELS_REPMOD:
							// A blank REPMOD cell turns reporting off for the row. If the table
							// has no REPMOD column, the model stays reported.
							val = row[Model.Keys[column.ColumnTypeCode]];
                            if (val == PimsTable.EMPTYVAL)
                            {
                                model.ReportModel = false;
                            }
							break;
						case (int)PimsModel.Key.MODELS_MODETYP:
							// MODETYP is cast to int, so a value such as 2.9 becomes CaseModel 2.
							val = row[Model.Keys[column.ColumnTypeCode]];
                            if (val != PimsTable.EMPTYVAL)
                            {
								model.CaseModel = (int)val;
                            }
							break;
							
					} // end switch
                } // for each column
            } // for each row
        }

        public override bool Validate()
        {
            bool isOK = base.Validate();

            //	D283
            foreach (PimsTableRow row in Rows)
            {
                // The plant length rule applies only in short format. There, a plant code such as
                // "A" passes, while "AB" or a null code raises IDS_E130.
                if (!Model.Settings.ExtendedTags)
                {
                    if (row.Plant.Value == null || row.Plant.Value.Length > 1)
                    {
                        isOK = false;

                        PimsMessage message = new PimsMessage
                            ("IDS_E130", 
								new string[] { TableName }, 
								row.Name, "", 
								new string[] { row.Plant.Value});
                        PimsSession.Singleton.PimsMessages.Add(message);
                    }
                }
            }
            return isOK;
        }
    }

    /// <summary>
    /// PIMSModel MODES table
    /// </summary>
    public class PimsTableMODES : PimsTableStandard
    {
        /// <summary>
        /// MODES passes only its table name, model and data to the base class. Unlike MODELS, its
        /// constructor does not call AddGlobalTags.
        /// </summary>
        public PimsTableMODES(PimsModel Model, Array Data)
            : base(Model,"MODES", Data)
        {
        }

        protected PimsTableMODES()
        {
        }

        /// <summary>
        /// ReplicateTable will clone this instance.
        /// </summary>
        /// <returns></returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // Gives the base class an empty PimsTableMODES as the clone before the table is
            // replicated.
            m_Clone = new PimsTableMODES();
            return base.ReplicateTable(replicaName);
        }

        public override void ParseRowColTags()
        {
            base.ParseRowColTags();
            //	Global tags are not yet added as we need to process child model data first... 
            if (!MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow row in Rows)
                {
                    row.Field.Add(row.Name);
                }
            }

            foreach (PimsTableRow row in Rows)
            {
                // A row's user tag is its Field[0], which AddGlobalTags also uses as the mode
                // name.
                row.User.Value = row.Field[0];
            }
        }

        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow row in Rows)
            {
                // Registers one mode per row and sets its description to the row text.
                PimsMode mode = Model.Tags.AddMode(row.Field[0], this);
                mode.Description = row.Text;
            }
        }
    }

}
