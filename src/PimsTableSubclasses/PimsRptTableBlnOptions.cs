/*
 * Scans rendered blend-option report tables for columns whose specification limits cannot be met
 * by the other values in that column. It appends an asterisk to each offending limit cell and adds
 * a warning row to that table. Each column from index 2 is scanned on its own: a row whose
 * column-1 label names the minimum or maximum spec supplies the limit, and every other parseable
 * row supplies a reference value. After its own marking, the scan hands the same list to the base
 * class and returns that result.
 */
using System;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
using Belnelia.SupplyChain.PIMS.PimsModelData.Util;
using PimsReporting;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses {
    public class PimsRptTableBlnOptions : PimsTable {
        private string m_tableName;
        public PimsRptTableBlnOptions(PimsModel pimsModel, string tableName)
            : base(pimsModel, tableName) {
            m_tableName = tableName;
        }

        /// <summary>
        /// Changes the cells and rows of reportData in place. Column counts come from row 1, so
        /// each table needs at least two rows. A row shorter than row 1 raises the index error that
        /// is rethrown below.
        /// </summary>
        public override bool InfeasibleReportScan(TableDataList reportData) {
            string maxDesc = "Maximum Product Spec";
            string minDesc = "Minimum Product Spec";
            bool findMax = false;
            bool findMin = false;
            try {
                foreach (TableData data in reportData) {
                    bool hasFound = false;
                    int rowCnt = data.Rows.Count ;
                    int colCnt = data[1].Cells.Count ;
                    for (int j = 2; j < colCnt; j++) {
                        TableCell maxCell = null;
                        TableCell minCell = null;
                        // -999 means no value yet. The tests below treat anything below zero as
                        // unset, so negative reference or limit values never take part in a
                        // comparison.
                        double maxActVal = -999;
                        double minActVal = -999;
                        double maxRefVal = -999;
                        double minRefVal = -999;
                        for (int i = 0; i < rowCnt; i++) {
                            // The label test and the value read happen in the same iteration, so
                            // the limit comes from the labelled row itself and the flag is cleared
                            // right after. A label row whose cell is not numeric, or is 1e30,
                            // leaves the limit unset.
                            if (data[i][1].Text != null && data[i][1].Text == minDesc) {
                                findMin = true;
                            }

                            if (data[i][1].Text != null && data[i][1].Text == maxDesc) {
                                findMax = true;
                            }

                            if (findMax) {
                                string actValText = data[i][j].Text;
                                double aav;
                                if (double.TryParse(actValText, out aav) && aav != 1e30) {//1e30 not counting
                                    maxActVal = aav;
                                    maxCell = data[i][j];
                                }

                                findMax = false;
                            } else if (findMin) {
                                string actValText = data[i][j].Text;
                                double aav;
                                if (double.TryParse(actValText, out aav) && aav != 1e30) {//1e30 not counting
                                    minActVal = aav;
                                    minCell = data[i][j];
                                }

                                findMin = false;
                            } else {
                                string actValText = data[i][j].Text;
                                double aav;
                                if (double.TryParse(actValText, out aav) && aav != 1e30) {//1e30 not counting
                                    // minRefVal ends as the largest reference value and maxRefVal
                                    // as the smallest. For example, references 2, 3 and 4 give
                                    // minRefVal 4 and maxRefVal 2.
                                    if (minRefVal < 0 || aav > minRefVal) {
                                        minRefVal = aav;
                                    }

                                    if (maxRefVal < 0 || aav < maxRefVal) {
                                        maxRefVal = aav;
                                    }
                                }
                            }
                        }//for (int i = 0; i < rowCnt; i++) {

                        // A minimum spec above every reference value is flagged: with minimum 5
                        // and references 2, 3 and 4, minRefVal 4 < 5 turns the cell into 5*. The
                        // maximum check mirrors this: maximum 10 against references 12 and 15
                        // gives maxRefVal 12 > 10.
                        if (minRefVal >= 0 && minActVal >= 0 && minRefVal < minActVal && minCell != null) {
                            minCell.Text = minCell.Text + "*";
                            hasFound = true;
                        }
                        
                        if (maxRefVal >= 0 && maxActVal >= 0 && maxRefVal > maxActVal && maxCell != null) {
                            maxCell.Text = maxCell.Text + "*";
                            hasFound = true;
                        }
                    }//for (int j = 2; j < colCnt; j++) {

                    // One warning row with a single cell is added per table, however many columns
                    // were flagged.
                    if (hasFound) {
                        TableRow newRow = data.AddRow();
                        TableCell offLimitCell = newRow.AddCell();
                        offLimitCell.Text = PimsTableStrings.PotentiallyInf;
                    }//if(hasfound){
                }
            } catch (IndexOutOfRangeException) {
                string tableName = m_tableName;
                throw;
            } catch (Exception) {
                throw;
            }

            return base.InfeasibleReportScan(reportData);
        }

        public override bool IsToValidationReport {
            get {
                return true;
            }       
        }      
    }
}
