/*
 * Builds a report table of recursed property ranges, with one row for each quality tag whose wide
 * minimum and wide maximum both name a defining table. Each row holds the minimum, the maximum,
 * their difference and the two table names. The constructor passes the tag names in sorted order
 * to MakePimsRptTableRecursedPropRange, which fills a DataTable and hands it to BuildTable.
 * BuildTable copies that DataTable into an XDataTable keyed by property name, then wraps its
 * columns and rows as this table's PimsTableColumn and PimsTableRow entries. The overrides at the
 * end set the row-name header, the centered cell positions and the routing to the validation
 * report.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses
{
    public class PimsRptTableRecursedPropRange : PimsTable
    {
        public PimsRptTableRecursedPropRange(PimsModel pimsModel)
            : base(pimsModel, "Recursed Property Ranges")
        {
            var QualityTagHash = pimsModel.Tags.QualityHash;
            // Copying into a SortedDictionary makes the row loop visit tag names in ascending key
            // order under the default string comparer, so the rows come out sorted by property
            // name.
            var SQualityTagHash = new SortedDictionary<string, PimsQuality>(QualityTagHash);
            var qualityTagList = pimsModel.Tags.QualityList;

            try
            {
                ValidationReportGroupOrder = "50000";
                MakePimsRptTableRecursedPropRange(SQualityTagHash, qualityTagList);
            }
            catch
            {
                throw;
            }
        }

        void MakePimsRptTableRecursedPropRange(SortedDictionary<string, PimsQuality> sQualityTagHash, List<PimsQuality> qualityTagList)
        {
            var dataTable = new DataTable("Recursed Property Ranges");
            dataTable.Columns.AddRange(new[]
            {
                new DataColumn("PROPERTY", typeof(string)),
                new DataColumn("MIN", typeof(double)),
                new DataColumn("MAX", typeof(double)),
                new DataColumn("RANGE", typeof(double)),
                new DataColumn("MIN DEF TABLE", typeof(string)),
                new DataColumn("MAX DEF TABLE", typeof(string))
            });

            foreach (var name in sQualityTagHash.Keys)
            {
                // Each sorted key is matched to the list by exact Name; Find returns the first
                // match, and a key with no list entry yields null and adds no row.
                var q = qualityTagList.Find(pq => pq.Name == name);
                if (q != null)
                {
                    var sTagName = q.Name;
                    var dMin = q.WideMin;
                    var dMax = q.WideMax;
                    // The range is the plain difference of the wide bounds: WideMin 0.5 and
                    // WideMax 2.0 give 1.5, and a maximum below the minimum gives a negative
                    // range.
                    var dRange = dMax - dMin;
                    var sMinDefTable = q.WideMinTable;
                    var sMaxDefTable = q.WideMaxTable;
                    var sTagDescription = q.Description;
                    // A row is written only when both defining table names are non-null and not
                    // blank after trimming, so a tag with only a minimum table set, or only a
                    // maximum table set, is left out of the report.
                    if (sMinDefTable != null && sMinDefTable.Trim().Length > 0 && sMaxDefTable != null && sMaxDefTable.Trim().Length > 0)
                    {
                        var dataRow = dataTable.NewRow();
                        dataRow["PROPERTY"] = sTagName;
                        dataRow["MIN"] = dMin;
                        dataRow["MAX"] = dMax;
                        dataRow["RANGE"] = dRange;
                        dataRow["MIN DEF TABLE"] = sMinDefTable;
                        dataRow["MAX DEF TABLE"] = sMaxDefTable;
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }

            BuildTable(dataTable);
        }

        void BuildTable(DataTable dataTable)
        {
            // PROPERTY is not added as a column here because its value becomes each row's name, so
            // the XDataTable holds five data columns.
            var xTable = new XDataTable(TableName, dataTable.Rows.Count, dataTable.Columns.Count);
            xTable.AddColumn("MIN", typeof(double));
            xTable.AddColumn("MAX", typeof(double));
            xTable.AddColumn("RANGE", typeof(double));
            xTable.AddColumn("MIN DEF TABLE", typeof(string));
            xTable.AddColumn("MAX DEF TABLE", typeof(string));
            foreach (DataRow r in dataTable.Rows)
            {
                // The lookup by "Property" reaches the "PROPERTY" column because a DataRow name
                // lookup falls back to a case-insensitive match when no exact match exists.
                var xRow = xTable.AddRow(r["Property"].ToString());
                xRow["MIN"] = r["MIN"];
                xRow["MAX"] = r["MAX"];
                xRow["RANGE"] = r["RANGE"];
                xRow["MIN DEF TABLE"] = r["MIN DEF TABLE"];
                xRow["MAX DEF TABLE"] = r["MAX DEF TABLE"];
            }

            var i = 0;
            foreach (var xColumn in xTable.Columns)
            {
                var column = new PimsTableColumn(this, xColumn, i);
                Columns.Add(column);
                i++;
            }

            // j advances only after a row has been added, so the indices passed to PimsTableRow
            // stay consecutive even when constructing one row throws and that row is dropped.
            var j = 0;
            foreach (var xRow in xTable.Rows)
            {
                try
                {
                    var row = new PimsTableRow(this, xRow, j);
                    Rows.Add(row);
                    j++;
                }
                catch (Exception ex)
                {
                    string sEx = ex.ToString();
                }
            }
        }
        #region Base Class Overrides
        public override string TableRowNameHeader
        {
            get
            {
                return "PROPERTY";
            }
        }

        public override bool HasTextColumn
        {
            get
            {
                return false;
            }
        }

        public override List<KeyValuePair<int, PimsReporting.CellAlignment>> DataCellPosAlignment
        {
            get
            {
                // Data cell positions 4 and 5 are marked as centered, and the returned list holds
                // only these two entries.
                var MaxAlignment = new KeyValuePair<int, PimsReporting.CellAlignment>(4, PimsReporting.CellAlignment.Centered);
                var MinAlignment = new KeyValuePair<int, PimsReporting.CellAlignment>(5, PimsReporting.CellAlignment.Centered);
                var cellPosAlignment = new List<KeyValuePair<int, PimsReporting.CellAlignment>>();
                cellPosAlignment.Add(MaxAlignment);
                cellPosAlignment.Add(MinAlignment);
                return cellPosAlignment;
            }
        }

        public override bool IsToValidationReport
        {
            get
            {
                return true;
            }
        }

        #endregion
    }
}
