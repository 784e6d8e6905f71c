namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// One spreadsheet sheet to import as (part of) a model table; see PimsModelFile.ReadImportTables.
    /// </summary>
    public class DataImportExcelSheetInfo
    {
        public string FileName { get; set; }
        public string SheetName { get; set; }
        public string TableName { get; set; }
        public DataImportAction ImportAction { get; set; }
    }
}
