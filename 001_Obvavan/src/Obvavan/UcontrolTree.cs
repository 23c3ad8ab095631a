namespace Obvavan
{
    using System.Windows.Forms;

    /// <summary>
    /// The tree of data groups (bookmarks_list) in the side panel.
    /// </summary>
    public class UcontrolTree : UserControl
    {
        public UcontrolTree(Tracelog tracelog, LocationForms location) { }
        public int FileOpen(string path) { return 0; }
        public void SetFormNow(UcontrolNow fmNow) { }
        public void SetTableParams(string table) { }
        public int GetIDTree() { return 0; }
        public void ReLabel(string text) { }
        public string GetTextForm() { return "Данные"; }
    }
}
