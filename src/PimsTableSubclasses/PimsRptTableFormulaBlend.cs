/*
 * Builds a three-column report of one blend's formula. Every BLNMIX row whose cell in the blend's
 * column holds a double other than 1e30 becomes a row of text, component name and value formatted
 * to four decimals. The rows are collected in a DataTable, copied into an XDataTable, and then
 * copied into this table's columns and rows, with the component name as row name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
using Belnelia.SupplyChain.PIMS.PimsModelData.Util;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses {
    public class PimsRptTableFormulaBlend : PimsTable {
        public PimsRptTableFormulaBlend(PimsModel pimsModel, string blend) : base(pimsModel, "Formula Blend For Product " + blend) {
            try {
                MakePimsRptTableFormulaBlend(pimsModel, blend);
            } catch {
                throw;
            }
        }

        private void MakePimsRptTableFormulaBlend(PimsModel pimsModel, string blend) {
            PimsTable pimsTable = pimsModel.BLNMIX;
            DataTable data = pimsTable.DataView.Table;
            DataTable filterData = new DataTable(TableName);
            filterData.Columns.AddRange(new DataColumn[] {
                new DataColumn("TEXT", typeof(string)),
                new DataColumn("COMPONENT", typeof(string)),
                new DataColumn("FORMULA", typeof(string))
            });
            foreach (DataRow row in data.Rows) {
                // The DataRow indexer throws if BLNMIX has no column named blend. Empty cells come
                // back as DBNull, which fails the Double test, so those rows are skipped.
                if (row[blend] != null && row[blend].ToString().Trim() != string.Empty && row[blend] is Double && (double)row[blend] != 1e30) {
                    string componentName = row["ROWNAME"].ToString();                    
                    string text = row["TEXT"].ToString();
                    string value = row[blend].ToString();
                    double dValue;
                    // For example, 0.25 becomes 0.2500. Parsing uses the current culture, and a
                    // value that fails to parse keeps its ToString text.
                    if(Double.TryParse(value, out dValue)) {
                        value = string.Format("{0:0.0000}", dValue);
                    }

                    DataRow newRow = filterData.NewRow();
                    newRow["COMPONENT"] = componentName;
                    newRow["TEXT"] = text;
                    newRow["FORMULA"] = value;
                    filterData.Rows.Add(newRow);
                }
            }
            //BuildTable
            BuildTable(filterData);
        }

        private void BuildTable(DataTable dataTable) {
            // Every column is added as string, whatever its source type, and the order TEXT,
            // COMPONENT, FORMULA is kept.
            XDataTable xTable = new XDataTable(TableName, dataTable.Rows.Count, dataTable.Columns.Count);
            foreach (DataColumn dcol in dataTable.Columns) {
                xTable.AddColumn(dcol.ColumnName, typeof(string));
            }

            foreach (DataRow drow in dataTable.Rows) {
                XDataRow xrow = xTable.AddRow(drow["COMPONENT"].ToString());
                foreach (DataColumn col in dataTable.Columns) {
                    xrow[col.ColumnName] = drow[col.ColumnName];
                }
            }

            //columns
            int i = 0;
            foreach (XDataColumn xcol in xTable.Columns) {
                PimsTableColumn col = new PimsTableColumn(this, xcol, i);
                Columns.Add(col);
                i++;
            }

            //rows
            int j = 0;
            // A row whose construction throws is skipped without consuming an index.
            foreach (XDataRow xrow in xTable.Rows) {
                try {
                    PimsTableRow row = new PimsTableRow(this, xrow, j);
                    Rows.Add(row);
                    j++;
                } catch (Exception ex) {
                    string msg = ex.ToString();
                }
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
