namespace Obvavan
{
    using System.Windows.Forms;

    /// <summary>
    /// Charts of the grid's current page: mode 0 one chart per chart_list group, mode 1 one chart with zoom.
    /// </summary>
    public class UcontrolChart : UserControl
    {
        public UcontrolChart(Tracelog tracelog, LocationForms location, int mode) { }
        public void SetFilePath(string path) { }
        public void Setup() { }
        public void SetPageNavParams(PageNavigation nav) { }
        public void SetPageNavGeneral(PageNavigation nav) { }
        public void SetPageNavigation(PageNavigation nav) { }
        public void SetEventFilter(string filter) { }
        public void SetDateTimeFilter(string filter) { }
        public void SettingsChart(string table) { }
        public void DoChart() { }
        public bool IsSynchronized() { return false; }
        public void ZoomIn(Button b) { }
        public void ZoomOut(Button b) { }
    }
}
