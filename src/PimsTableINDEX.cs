/*
 * Reads the INDEX table, whose rows are taken in consecutive pairs with columns holding matching
 * points. Every row becomes a quality tag. AddGlobalTags flags the second row of each pair as an
 * index quality and rebuilds the model's quality-index lists, using the first row's values as X
 * and the second's as Y. Validate warns when BLNSPEC gives both qualities of a pair a value in the
 * same column.
 */
using System;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableINDEX : PimsTableStandard
    {
        // Construtor
        public PimsTableINDEX(PimsModel Model, Array Data) : base(Model, "INDEX", Data) { }

        // Default, no argument constructor for cloning purposes only
        protected PimsTableINDEX() : base() { }

        #region ReplicateTable
        public override PimsTable ReplicateTable(string replicaName)
        {
            //Create a new instance of this PimsTable to hold the clone
            m_Clone = new PimsTableINDEX();

            return base.ReplicateTable(replicaName);
        }
        #endregion

        #region ParseRowColTags
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();

            // Without extended tags, each row and column name is appended as its field, so
            // Field[0] below always has a value.
            if (!MainModel.Settings.ExtendedTags)
            {
                foreach (PimsTableRow pRow in Rows)
                {
                    pRow.Field.Add(pRow.Name);
                }

                foreach (PimsTableColumn pCol in Columns)
                {
                    pCol.Field.Add(pCol.Name);
                }
            }

            foreach (PimsTableRow pRow in Rows)
            {
                pRow.Quality.Value = pRow.Field[0];
            }

            foreach (PimsTableColumn pCol in Columns)
            {
                // The column's combined Field.Value is added to its User list.
                pCol.User.Add(pCol.Field.Value);
            }
        }
        #endregion

        #region LoadSystemKeys
        /// <summary>
        /// INDEX has no system columns, so nothing is registered here.
        /// </summary>
        public override void LoadSystemKeys()
        {
        }
        #endregion

        #region AddGlobalTags
        protected override void AddGlobalTags()
        {
            PimsTableRow lastRow = null;
            // pairPosition alternates between 1 and 2, so rows 1 and 2 form the first pair, rows 3
            // and 4 the next, and so on. An odd final row gets no index.
            int pairPosition = 1;

            // Both lists are cleared first so that a rerun rebuilds the indexes instead of adding
            // to them.
            m_ParentModel.Tags.QualityIndexList.Clear();
            m_ParentModel.Tags.QualityIndexHash.Clear();

            foreach (PimsTableRow pRow in Rows)
            {
                PimsQuality pQua = m_ParentModel.Tags.AddQuality(pRow.Quality[0], this);

                if (pairPosition == 2)
                {
                    pQua.IndexQuality = true;
                    pairPosition = 1;

                    // Arrays are sized for all columns, and NValues records how many entries are
                    // filled.
                    PimsQualityIndex pQuaInd = m_ParentModel.Tags.AddQualityIndex(pRow.Quality[0], lastRow.Quality[0], Columns.ColumnList.Count, this);

                    int k = 0;
                    // Only columns where both rows are filled become points, packed from position
                    // 0. For example, with four columns and one of them blank in either row,
                    // NValues is 3.
                    foreach (PimsTableColumn pCol in Columns)
                    {
                        if (pRow[pCol] != EMPTYVAL && lastRow[pCol] != EMPTYVAL)
                        {
                            pQuaInd.Xvalues[k] = lastRow[pCol];
                            pQuaInd.Yvalues[k] = pRow[pCol];
                            k++;
                        }
                    }
                    pQuaInd.NValues = k;
                }
                else
                {
                    pairPosition = 2;
                }

                lastRow = pRow;
            }
        }
        #endregion

        #region Validate
        public override bool Validate()
        {
            bool retVal = base.Validate();

            bool first = true;
            PimsTableRow q1Row = null;

            // Rows are paired the same way as in AddGlobalTags: q1Row holds the first row, and the
            // check runs on the second.
            foreach (PimsTableRow pRow in Rows)
            {
                if (first)
                {
                    q1Row = pRow;
                    first = false;
                    continue;
                }
                else
                {
                    first = true;
                }

                foreach (PimsTableRow blnRow in m_ParentModel.BLNSPEC.Rows)
                {
                    if (blnRow.Quality.Value != null && q1Row.Quality.Value != null &&
                        blnRow.Quality.Value == q1Row.Quality.Value)
                    {
                        foreach (PimsTableRow blnRow2 in m_ParentModel.BLNSPEC.Rows)
                        {
                            if (blnRow2.Quality.Value != null && pRow.Quality.Value != null && 
                                blnRow2.Quality.Value == pRow.Quality.Value)
                            {
                                foreach (PimsTableColumn pCol in m_ParentModel.BLNSPEC.Columns)
                                {
                                    // One shared filled column is enough to warn for that BLNSPEC
                                    // row pair; the break stops after the first such column.
                                    if (blnRow[pCol] != EMPTYVAL && blnRow2[pCol] != EMPTYVAL)
                                    {
                                        retVal = false;
                                        PimsMessage pErr = new PimsMessage("IDS_W005", new string[] { TableName, "BLNSPEC" }, blnRow.Name, pCol.Name,
                                            new string[] { pCol.Name, q1Row.Name, pRow.Name });
                                        PimsSession.Singleton.PimsMessages.Add(pErr);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }
        #endregion
    }
}
