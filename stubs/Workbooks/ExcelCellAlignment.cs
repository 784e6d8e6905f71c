// Stand-in for the report writer's horizontal alignment codes (Excel XlHAlign values).
namespace PimsReporting
{
    public enum ExcelCellAlignment
    {
        xlCenter = -4108
    }
}
