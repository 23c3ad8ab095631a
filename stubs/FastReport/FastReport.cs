// Stand-in for the FastReport report engine (served by no registry): only the members ReportMaster uses.
namespace FastReport
{
    public class Report
    {
    }

    public class ReportPage
    {
    }
}

namespace FastReport.Data
{
    public class DataSourceBase
    {
    }
}

namespace FastReport.Utils
{
    public static class Units
    {
        public const float Millimeters = 3.78f;
        public const float Centimeters = 37.8f;
    }
}
