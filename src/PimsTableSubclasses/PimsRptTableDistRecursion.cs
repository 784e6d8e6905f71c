/*
 * Builds a five-column report table from a pool-property table. Each source row name is split into
 * a quality code and a pool code, each code is checked against the model's recursion tags, a
 * description is looked up for the pool, and the PGUESS, QMIN and QMAX values are copied across.
 * Rows are first gathered in an XDataTable and then turned into this table's columns and rows.
 * Only a PimsTableCustom source is read; any other source leaves the table empty. The pool name
 * becomes the row name, shown under the POOL header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
using Belnelia.SupplyChain.PIMS.PimsModelData.Util;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses {
    public class PimsRptTableDistRecursion : PimsTable {
        /// <summary>
        /// Source table; its model also supplies the recursion tags used by the name lookups.
        /// </summary>
        private PimsTable m_PimsTablePoolProp;
        /// <summary>
        /// Material descriptions keyed by material name, taken from the model's tags once at
        /// construction.
        /// </summary>
        Dictionary<string,PimsMaterial> m_PimsMaterial;

        public PimsRptTableDistRecursion(PimsTable table) : base(table.Model, "Recursion Report") {
            try {

                m_PimsTablePoolProp = table;
                m_PimsMaterial = table.Model.Tags.MaterialHash;
                MakeRptTableDistRecursion();
                ValidationReportGroupOrder = "40000";
            } catch {
                throw;
            }
        }

        private void MakeRptTableDistRecursion()
        {
            if (m_PimsTablePoolProp is PimsTableCustom) {
                PimsTableCustom pimsTablePool = m_PimsTablePoolProp as PimsTableCustom;
                XDataRow row;

                XDataTable xTable = new XDataTable("Recursion Report", pimsTablePool.Rows.RowList.Count, 5);
                xTable.AddColumn("TEXT", typeof(string));
                xTable.AddColumn("QUALITY", typeof(string));
                xTable.AddColumn("INITIAL ESTIMATE", typeof(double));
                xTable.AddColumn("MIN", typeof(double));
                xTable.AddColumn("MAX", typeof(double));

                foreach (PimsTableRow pr in pimsTablePool.Rows) {
                    string recPoolName = FindPoolName(pr.Name);
                    string recQualityName = FindQualityName(pr.Name);
                    string recText = GetText(recPoolName);

                    // A missing column leaves its value at 1e30. The explicit cast requires each
                    // present cell to hold a boxed double and throws otherwise.
                    PimsTableColumn pcg = pimsTablePool.Columns.ToList().Find(c => c.Name == "PGUESS");
                    PimsTableColumn pcmax = pimsTablePool.Columns.ToList().Find(c => c.Name == "QMAX");
                    PimsTableColumn pcmin = pimsTablePool.Columns.ToList().Find(c => c.Name == "QMIN");
                    double initEst = 1e30;
                    double max = 1e30;
                    double min = 1e30; 
                    if(pcg != null) {
                        initEst = (double)pr[pcg];
                    }
                    if(pcmax != null) {
                        max = (double)pr[pcmax];
                    }
                    if(pcmin != null) {
                        min = (double)pr[pcmin];
                    }

                    // A pool code with no matching tag gives an empty row name, so several rows
                    // can share that name.
                    recPoolName = recPoolName == null ? "" : recPoolName;
                    row = xTable.AddRow(recPoolName);
                    row["TEXT"] = recText == null ? "" : recText;
                    row["QUALITY"] = recQualityName == null ? "" : recQualityName;
                    row["INITIAL ESTIMATE"] = initEst;
                    row["MIN"] = min;
                    row["MAX"] = max;                    
                }

                //columns
                int x = 0;
                foreach (XDataColumn xcol in xTable.Columns) {
                    PimsTableColumn col = new PimsTableColumn(this, xcol, x);
                    Columns.Add(col);
                    x++;
                }

                //rows
                int y = 0;
                // A row whose construction throws is skipped and does not consume a position, so
                // positions stay consecutive.
                foreach (XDataRow xrow in xTable.Rows) {
                    try {
                        PimsTableRow row1 = new PimsTableRow(this, xrow, y);
                        Rows.Add(row1);
                        y++;
                    } catch (Exception ex) {
                        string msg = ex.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the three characters at positions 1 to 3 of the row name and returns them only if
        /// a recursion tag has exactly that quality name (ordinal comparison); otherwise it returns
        /// null. For example, row name XABCDEF tests ABC. A name shorter than four characters makes
        /// Substring throw.
        /// </summary>
        private string FindQualityName(string name)
        {
            string returnName = null;
            PimsModel pm = m_PimsTablePoolProp.Model;
            if(pm != null && pm.Tags != null) {
                List<PimsRecursion> pimsRecTagColl = pm.Tags.RecursionTagList;
                if(pimsRecTagColl != null) {
                    string qualityName = name.Substring(1, 3);
                    PimsRecursion tmpRec = pimsRecTagColl.Find(r => string.Equals(qualityName, r.QualityName, StringComparison.Ordinal));
                    if(tmpRec != null) {
                        returnName = tmpRec.QualityName;
                    }
                }
            }

            return returnName;
        }

        /// <summary>
        /// Works like the quality lookup but uses the three characters at positions 4 to 6 and
        /// matches them against pool names; XABCDEF tests DEF. A name shorter than seven characters
        /// makes Substring throw.
        /// </summary>
        private string FindPoolName(string name)
        {
            string returnName = null;
            PimsModel pm = m_PimsTablePoolProp.Model;
            if (pm != null && pm.Tags != null) {
                List<PimsRecursion> pimsRecTagColl = pm.Tags.RecursionTagList;
                if (pimsRecTagColl != null) {
                    string matlName = name.Substring(4, 3);
                    PimsRecursion tmpRec = pimsRecTagColl.Find(r => string.Equals(matlName, r.PoolName, StringComparison.Ordinal));
                    if(tmpRec != null) {
                        returnName = tmpRec.PoolName;
                    }
                }
            }

            return returnName;
        }

        /// <summary>
        /// Prefers the material description. A listed material with no description yields an empty
        /// string and ends the search. Only when the material is not listed does it fall back to
        /// the first recursion tag whose pool name occurs anywhere inside rowname.
        /// </summary>
        private string GetText(string rowname)
        {
            if (rowname == null) {
                // We should not even try to get text for a null row, but if we do, 
                // not finding the text should return the default for "we didnt find the text"
                // i.e., "", as per the DB specifications.
                return String.Empty;
            }

            string text = null;

            if (m_PimsMaterial.ContainsKey(rowname)) {
                PimsMaterial pmat = m_PimsMaterial[rowname];
                text = pmat.Description == null ? String.Empty : pmat.Description;
            }

            if (text == null) {
                // not found from  PIMS_MATERIALS, search from PIMS_RECURSION_TAGS.
                // As per Dec2004 DB, this will never happen because the DB is recording
                // those missing text into PIMS_MATERIALS also. But be prepared, just in case the DB changes.
                PimsModel pm = m_PimsTablePoolProp.Model;
                if (pm != null && pm.Tags != null) {
                    List<PimsRecursion> pimsRecTagColl = pm.Tags.RecursionTagList;
                    if (pimsRecTagColl != null) {
                        PimsRecursion tmpRec = pimsRecTagColl.Find(r => rowname.IndexOf(r.PoolName) >= 0);
                        if (tmpRec != null) {
                            text = tmpRec.Description == null ? String.Empty: tmpRec.Description;
                        }
                    }
                }
            }

            // Gives an empty string when neither source has a match.
            return text ?? String.Empty;
        }

        public override string TableRowNameHeader {
            get {                
                return "POOL";
            }
        }

        public override bool IsToValidationReport
        {
            get
            {
                return true;
            }
        }  
    }
}
