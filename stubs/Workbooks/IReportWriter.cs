// Stand-in for the reporting library's report file interface (opening and closing the output file).
namespace PimsReporting
{
    public interface IReportWriter
    {
        void OpenReportFile(string path);

        void CloseReportFile();
    }
}
