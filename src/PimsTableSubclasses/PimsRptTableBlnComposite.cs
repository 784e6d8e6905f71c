using System;
using System.Collections.Generic;
using System.Linq;
using PimsReporting;
namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses
{
    /// <summary>
    /// This class interprets all of the BLNXXX data combining into new PimsTables 
    /// the specified specs for a given blend options.   Blend options are found in BlnMix.
    /// Blend options with sepcs are only found in BlnSpec table.
    /// This class is called to process the BLNXXX data only after all other PimsTables have been created.
    /// </summary>
    public class PimsRptTableBlnComposite
    {

        private List<PimsTable> m_pimsBlnCompositeTables;
        /// <summary>
        /// Each composite table that is kept takes the next group order as a string. For example,
        /// the first gets "98000" and the second "98001".
        /// </summary>
        private int m_nGroupOrder = 98000;



        public PimsRptTableBlnComposite(List<PimsTable> pimsTables)
        {
            try
            {
                // The list stays null unless at least one composite table is built. Callers of
                // PimsBlnCompositeTables must handle null.
                m_pimsBlnCompositeTables = null;
                m_nGroupOrder = 98000;
                if (pimsTables != null)
                {
                    foreach (PimsTable pmt in pimsTables)
                    {
                        // Every table must belong to the same model as the first one. Mixing
                        // models throws InvalidOperationException before any composite work
                        // starts.
                        if (pmt.Model != pimsTables[0].Model)
                        {
                            throw new InvalidOperationException(PimsTableStrings.InvParamPimsTableToReferToSameModel);
                        }
                    }
                    // BlnXXXMap is static, so it is shared by every instance. It is cleared and
                    // nulled so entries from an earlier model cannot leak into this build before
                    // BuildBlnXXXMap repopulates it.
                    if (PimsTableBLNPROP.BlnXXXMap != null)
                    {
                        PimsTableBLNPROP.BlnXXXMap.Clear();
                    }

                    PimsTableBLNPROP.BlnXXXMap = null;
                    // The cast throws InvalidCastException if the table named BLNXXX is not a
                    // PimsTableBLNPROP.
                    PimsTableBLNPROP pmtBlnXXX = (PimsTableBLNPROP)pimsTables.Find(t => t.TableName == "BLNXXX");
                    if (pmtBlnXXX != null)
                        pmtBlnXXX.BuildBlnXXXMap();
            
                    // Must combine BlnMix options with BlnSpec options 
                    MakeComposite(pimsTables);
                }

            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// READ ONLY Getter that returns references to all PimsTable objects that refer to the BLended stream Properties.
        /// </summary>
        public List<PimsTable> PimsBlnCompositeTables
        {
            get { return this.m_pimsBlnCompositeTables; }
            private set { this.m_pimsBlnCompositeTables = value; }
        }


        /// <summary>
        /// Builds PimsTable instances for merging blend options and specs as read by PimsTableXXX from PimsModel.DAT
        /// composites blend options per spec.  Placed at cursor point of insertion in PimsTables, which
        /// in most cases results in either being at the end of the list of table if appropriate BlnXXX blend option tables are present.
        /// All BlnXXX blend option tables must have been read in.
        /// </summary>
        /// <param name="pimsTables"></param>
        private void MakeComposite(List<PimsTable> pimsTables)
        {
            try
            {
                // five steps
                // 1. find table of BlnXXX column names matching specs in BlnSpec table
                // 2. for each of these special specs
                // 2.a. find all unique row names in BlnMix that match the BlnXXX special spec
                // 2.b. generate a new PimsTableComposite item
                // 2.c. Column order is (blendoption,  BlnSpec special spec )
                //              row order is the filtered BlnMix rows
                // 2.d.  Insert at the end  of of PimsTables collection
                PimsTable pimsBlnMixRef = pimsTables.Find(t => t.TableName == "BLNMIX");
                PimsTable pimsBlnXXXRef = pimsTables.Find(t => t.TableName == "BLNXXX");
                PimsTable pimsBlnSpecRef = pimsTables.Find(t => t.TableName == "BLNSPEC");

                // All three tables must be present. If any is missing, no composite table is
                // produced.
                if (pimsBlnMixRef != null && pimsBlnXXXRef != null && pimsBlnSpecRef !=null)
                {
                    // Each column found in both BLNMIX and BLNSPEC names one blend option, and
                    // each yields one composite table.
                    List<PimsTableColumn> pimsBlnColumnInterceptRef = pimsBlnMixRef.ColumnIntercept(pimsBlnSpecRef);
                    foreach (PimsTableColumn col in pimsBlnColumnInterceptRef)
                    {
                        string tableName = col.Name;
                        // Note there may be over 50 blend option tables.
                        MakeCompositeTable(pimsTables, tableName);
                    }
                }



            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Creates a blend options and specs table for a given blend option table name and its specs
        /// </summary>
        /// <param name="pimsTables"></param>
        /// <param name="blnTableName"></param>
        private void MakeCompositeTable(List<PimsTable> pimsTables, string blnTableName)
        {
            try
            {


                // These casts require each named table to be of the matching subclass, otherwise
                // InvalidCastException is thrown.
                PimsTableBLNMIX pimsBlnMixRef = (PimsTableBLNMIX)pimsTables.Find(t => t.TableName == "BLNMIX");
                PimsTableBLNPROP pimsBlnXXXRef = (PimsTableBLNPROP)pimsTables.Find(t => t.TableName == "BLNXXX");
                PimsTableBLNSPEC pimsBlnSpecRef = (PimsTableBLNSPEC)pimsTables.Find(t => t.TableName == "BLNSPEC");
                

                if (pimsBlnMixRef != null && pimsBlnXXXRef != null && pimsBlnSpecRef != null)
                {
                    List<PimsTableColumn> pimsColumns = pimsBlnMixRef.Columns.ToList();
   
                    // Match spec special table  in blend-per spec blend option Table
                    PimsTableColumn pimsBlnTableColumnRef = pimsColumns.Find(col => col.Name == blnTableName);

                    // Only blend option names that exist as BLNMIX columns get a table.
                    if (pimsBlnTableColumnRef != null)  // Can't exist without columns having been built.
                    {
                        pimsBlnXXXRef.BuildBlnXXXMap();
                        List<string> blnMixRowNames = pimsBlnMixRef.FindBlnMixRowNames(pimsBlnTableColumnRef);
                        List<string> strBlnRprt1RowName = new List<string>(); // use for row register
                        List<string> strBlnRprt2RowName = new List<string>(); // use for translation input
                        foreach (string blnMixRowName in blnMixRowNames)
                        {
                            // A BLNMIX row name of the form "name\translation" is split at the
                            // first backslash. For example, "AB\Premium" gives the row "AB" with
                            // the text "Premium". Rows without a backslash are left out entirely.
                            int nDashIndex = blnMixRowName.IndexOf("\\");
                            if (nDashIndex >= 0)
                            {
                                string revisedRowName = blnMixRowName.Substring(0, nDashIndex);
                                string translationStr = blnMixRowName.Substring(nDashIndex + 1, blnMixRowName.Length - (nDashIndex + 1));
                                strBlnRprt1RowName.Add(revisedRowName);
                                strBlnRprt2RowName.Add(translationStr);
                            }
                        }
                        // The blank, MIN and MAX rows must come after every option row. The text
                        // loop below relies on that order to index the translation list.
                        strBlnRprt1RowName.Add(" ");
                        strBlnRprt1RowName.Add("MIN");
                        strBlnRprt1RowName.Add("MAX");

                        // 2. for each of these special specs
                        // 2.a. find all unique row names in BlnMix that match the BlnXXX special spec
                        //currently derived from BlnSpec table but can change.
                        List<string> blnSpecColumnNames = pimsBlnSpecRef.FindBlnSpecColumnNames(pimsBlnTableColumnRef);

                        // If no spec columns are found, no table is made for this blend option.
                        if (blnSpecColumnNames != null)
                        {
                            // 2.b. generate a new PimsTableComposite item

                            PimsTable blnPimsTable = new PimsRptTableBlnOptions(pimsBlnMixRef.Model, blnTableName);  // added model to constuctor
                            XDataTable xTable = new XDataTable(blnTableName, strBlnRprt1RowName.Count, blnSpecColumnNames.Count);

                            // Load in row names              
                            foreach (string rowName in strBlnRprt1RowName)
                            {
                                xTable.AddRow(rowName);
                            }

                            // Load in column names
                            // BlnXXX
                            foreach (string specName in blnSpecColumnNames)
                            {
                                xTable.AddColumn(specName, typeof(double));
                            }

                            // Insert TEXT colum
                            xTable.InsertColumn("TEXT", typeof(string), 0);
                            // TEXT is appended to the name list only after the double columns
                            // exist. That way the fill loop below writes a blank string for it
                            // instead of a number.
                            blnSpecColumnNames.Add("TEXT");

                            // Load in data cell values
                            foreach (string blnRpt1RowName in strBlnRprt1RowName)
                            {
                                foreach (string pimsColumnName in blnSpecColumnNames)
                                {
                                    if (pimsColumnName.Equals("TEXT"))
                                    {
                                        xTable[blnRpt1RowName, pimsColumnName] = " ";
                                    }
                                    else
                                    {
                                        // Get BLNXXX table info
                                        double? nVal = pimsBlnXXXRef.GetBlnXXXValue(pimsColumnName, blnRpt1RowName);
                                        // A missing BLNXXX value is stored as 1.0E30 rather than
                                        // left empty.
                                        if (nVal == null)
                                            nVal = 1.0E30;
                                        xTable[blnRpt1RowName, pimsColumnName] = nVal;
                                    }
                                }
                            }

                            // Transfer over to PimsTable
                            // Columns
                            int c = 0;
                            foreach (XDataColumn xcol in xTable.Columns)
                            {
                                // Column indexes follow the XDataTable order, so the inserted TEXT
                                // column has index 0.
                                PimsTableColumn pmt_col = new PimsTableColumn(blnPimsTable, xcol, c);
                                blnPimsTable.Columns.Add(pmt_col);
                                ++c;
                            }
                            // Rows
                            int r = 0;
                            foreach (XDataRow xRow in xTable.Rows)
                            {
                                PimsTableRow pmt_row = new PimsTableRow(blnPimsTable, xRow, r);
                                blnPimsTable.Rows.Add(pmt_row);
                                ++r;
                            }
                            r = 0;
                            foreach (PimsTableRow pmt_row in blnPimsTable.Rows)
                            {
                                // Row text is chosen by row name. MIN and MAX get fixed spec
                                // labels, and the blank separator row gets a blank.
                                if (pmt_row.Name == "MAX")
                                {
                                    pmt_row.Text = PimsTableStrings.MaxProdSpec;
                                }
                                else if (pmt_row.Name == "MIN")
                                {
                                    pmt_row.Text = PimsTableStrings.MinProdSpec;
                                }
                                else if (pmt_row.Name == " ") //this suppresses @AVG or @AVGMIN symbol.  Note no "&" symbol ufor qualities
                                {
                                    pmt_row.Text = " ";
                                }
                                else
                                {
                                    // Option rows come first, so while r points at an option row
                                    // it equals that row's position in the translation list.
                                    pmt_row.Text = strBlnRprt2RowName[r];  // Text is translation for Blend Options (Qualities) the Rows name
                                }
                                r++;
                            }

                            //For Table BlenOption xxxxx Specs Max row 
                            foreach (PimsTableColumn pmt_col in blnPimsTable.Columns)
                            {
                                if (pmt_col.Name.Equals("TEXT"))
                                    continue;
                                // The lookup uses the bare blend option name, because the table is
                                // only renamed further down.
                                double? nMax = pimsBlnSpecRef.GetBlenSpecMax(blnPimsTable.TableName, pmt_col.Name);
                                double? nMin = pimsBlnSpecRef.GetBlenSpecMin(blnPimsTable.TableName, pmt_col.Name);

                                // Missing limits also become 1.0E30. They overwrite the
                                // placeholder values written into the MIN and MAX rows earlier.
                                if (nMin == null)
                                    nMin = 1.0E30;
                                if (nMax == null)
                                    nMax = 1.0E30;
                                blnPimsTable["MAX", pmt_col.Name] = nMax.Value;
                                blnPimsTable["MIN", pmt_col.Name] = nMin.Value;
                            }

                            // 2.d.  Insert at the end  of of PimsTables collection
                            if (m_pimsBlnCompositeTables == null)
                            {
                                m_pimsBlnCompositeTables = new List<PimsTable>();
                            }
                            // Reject Duplicates
                            if (m_pimsBlnCompositeTables.Find(t => t.TableName == blnPimsTable.TableName) == null)
                            {
                                PimsTableRow minRow = blnPimsTable.Rows.ToList().Find(row => row.Name == "MAX");
                                PimsTableRow maxRow = blnPimsTable.Rows.ToList().Find(row => row.Name == "MIN");
                                if (minRow != null)
                                {
                                    minRow.RemoveRowName();
                                }
                                if (maxRow != null)
                                {
                                    maxRow.RemoveRowName();
                                }

                                // The display name is applied after the duplicate check and the
                                // spec lookups, which both need the bare name.
                                blnPimsTable.TableName = String.Format(PimsTableStrings.BlendOptionsAndSpecsFor, blnPimsTable.TableName);

                                m_pimsBlnCompositeTables.Add(blnPimsTable);
                                blnPimsTable.ValidationReportGroupOrder = m_nGroupOrder.ToString();
                                ++m_nGroupOrder;
                            }
       
                        }               
                    }


                }





            }
            catch
            {
                throw;
            }
        }
      

    }
}
