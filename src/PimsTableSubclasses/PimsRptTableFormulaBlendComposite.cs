/*
 * Creates one formula-blend report table for each BLENDS row whose FORM cell holds a double other
 * than 1e30, using that row's ROWNAME as the blend. Tables get group orders 99000, 99001 and so
 * on, in row order. Without a FORM column nothing is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
using Belnelia.SupplyChain.PIMS.PimsModelData.Util;
using PimsReporting;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses {
    public class PimsRptTableFormulaBlendComposite  {
        private List<PimsTable> m_pimsFormulaBlnTables;
        /// <summary>
        /// Next group order to hand out; it is incremented once per table created.
        /// </summary>
        private int m_nGroupOrder = 99000;
        public PimsRptTableFormulaBlendComposite(PimsModel pimsModel) {
            try {
                PimsTable pimsTable = pimsModel.BLENDS;
                DataTable data = pimsTable.DataView.Table;
                if(data.Columns.Contains("FORM")) {
                    foreach(DataRow row in data.Rows) {
                        if(row["FORM"] != null && row["FORM"].ToString().Trim() != string.Empty && row["FORM"] is Double && (double)row["FORM"] != 1e30) {
                            string blend = row["ROWNAME"].ToString();
                            PimsRptTableFormulaBlend rptTable = new PimsRptTableFormulaBlend(pimsModel, blend);
                            rptTable.ValidationReportGroupOrder = m_nGroupOrder.ToString();
                            m_nGroupOrder++;
                            // The list is created on the first match, so PimsFormulaBlnTables is
                            // null, not empty, when no row qualifies.
                            if(m_pimsFormulaBlnTables == null) {
                                m_pimsFormulaBlnTables = new List<PimsTable>();                            
                            }

                            m_pimsFormulaBlnTables.Add(rptTable);
                        }                     
                    }
                }
            } catch {
                throw;
            }
        }

        public List<PimsTable> PimsFormulaBlnTables {
            get {
                return m_pimsFormulaBlnTables;
            }
        }        
    }

}
