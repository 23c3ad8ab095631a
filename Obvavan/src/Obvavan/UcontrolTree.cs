namespace Obvavan
{
    using System;
    using System.Data.SQLite;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// The tree of data groups (bookmarks_list) in the side panel. A node's Tag is its row
    /// position in bookmarks_list, which is the group id (bookmarks.id_bm_group) UcontrolNow uses.
    /// </summary>
    public class UcontrolTree : UserControl
    {
        private Tracelog G_tracelog;
        private LocationForms G_location;
        private UcontrolNow G_fmNow;
        private Label labelTime;
        private TreeView treeGroups;
        private string G_sFilePath = "";
        private string G_sTable = "";
        /// <summary>
        /// Titles read by FileOpen and not yet shown; SetTableParams moves them into the tree on
        /// the UI thread and clears this to null.
        /// </summary>
        private string[] G_listTitles;

        public UcontrolTree(Tracelog tracelog, LocationForms location)
        {
            G_tracelog = tracelog;
            G_location = location;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.treeGroups = new System.Windows.Forms.TreeView();
            this.labelTime = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.treeGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeGroups.HideSelection = false;
            this.treeGroups.Name = "treeGroups";
            this.treeGroups.ShowRootLines = false;
            this.treeGroups.TabIndex = 0;
            this.treeGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeGroups_AfterSelect);
            this.labelTime.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(150, 14);
            this.labelTime.TabIndex = 1;
            this.labelTime.Text = "";
            this.Controls.Add(this.treeGroups);
            this.Controls.Add(this.labelTime);
            this.Name = "UcontrolTree";
            this.Size = new System.Drawing.Size(150, 150);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs on the open worker thread, so it touches no control. Returns -1 for an empty or
        /// missing path, or when the file cannot be opened or queried; 0 otherwise, an empty list
        /// included.
        /// </summary>
        public int FileOpen(string path)
        {
            string[] titles;

            if (String.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return -1;
            }

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0}; Version=3;", path)))
                {
                    connection.Open();
                    titles = new SqlMaster(G_tracelog).ReadField(connection, "bookmarks_list", "Title");
                }
            }
            catch (Exception ex)
            {
                // trace_err would open a message box on the worker thread.
                G_tracelog.trace_msg("UcontrolTree", "FileOpen", ex.Message);
                return -1;
            }

            G_sFilePath = path;
            G_listTitles = titles;

            return 0;
        }

        public void SetFormNow(UcontrolNow fmNow)
        {
            G_fmNow = fmNow;

            return;
        }

        /// <summary>
        /// Fills the tree from the list FileOpen read, one node per title, and selects the first
        /// group. A later call (another history table) keeps the tree and its selection.
        /// </summary>
        public void SetTableParams(string table)
        {
            G_sTable = table;

            if (G_listTitles != null)
            {
                treeGroups.BeginUpdate();
                treeGroups.Nodes.Clear();
                for (int i = 0; i < G_listTitles.Length; ++i)
                {
                    TreeNode node = new TreeNode(G_listTitles[i]);
                    node.Tag = i;
                    treeGroups.Nodes.Add(node);
                }
                treeGroups.EndUpdate();
                G_listTitles = null;

                if (treeGroups.Nodes.Count > 0)
                {
                    treeGroups.SelectedNode = treeGroups.Nodes[0];
                }
            }

            return;
        }

        public int GetIDTree()
        {
            TreeNode node = treeGroups.SelectedNode;

            if (node == null || !(node.Tag is int))
            {
                return 0;
            }

            return (int)node.Tag;
        }

        public void ReLabel(string text)
        {
            labelTime.Text = text;

            return;
        }

        public string GetTextForm()
        {
            TreeNode node = treeGroups.SelectedNode;

            if (node == null)
            {
                return "Данные";
            }

            return node.Text;
        }

        private void treeGroups_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (G_fmNow != null && G_sFilePath != "" && G_sTable != "")
            {
                G_fmNow.ShowData(GetIDTree(), G_sFilePath, G_sTable);
                G_fmNow.Text = GetTextForm();
            }

            return;
        }
    }
}
