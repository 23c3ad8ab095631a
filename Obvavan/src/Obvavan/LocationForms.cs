/*
 * Keeps six slots, each pairing a panel with its menu item, indexed by the eform_t constants. The
 * caller fills the slots with SetForm and SetMenuItem. FormVisible then shows or hides a panel and
 * sets its menu check mark together, FormsVisibleDefault shows all six, and UpdateLocation
 * re-docks every registered panel. SetForm, SetMenuItem and FormVisible ignore ids outside 0 to 5.
 */
namespace Obvavan
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class LocationForms
    {
        /// <summary>
        /// Slot indexes, in the order of the Окна menu.
        /// </summary>
        public static class eform_t
        {
            /// <summary>
            /// These run from 0 to 5 and must stay below slotCount in the constructor, because
            /// CheckID tests ids against the array length.
            /// </summary>
            public const int eform_chart = 0, eform_params = 1, eform_ustav = 2, eform_tree = 3, eform_now = 4, eform_stats = 5;
        }

        public Tracelog G_tracelog;

        private  UserControl[] G_aryForms;
        private ToolStripMenuItem[] G_aryMenuForms;
        private  Form G_mainForm;

        public LocationForms(Tracelog tracelog, Form mainForm)
        {
            G_tracelog = tracelog;

            int i;
            int slotCount = 6;

            G_aryForms = new UserControl[slotCount];
            G_aryMenuForms = new ToolStripMenuItem[slotCount];
            i = 0;

            // Every slot starts empty, and FormVisible and UpdateLocation skip null entries, so a
            // slot may hold a panel without a menu item or the reverse.
            while (i < G_aryForms.Length)
            {
                G_aryForms[i]     = null;
                G_aryMenuForms[i] = null;

                ++i;
            }

            this.G_mainForm      = mainForm;

            return;
        }

        public void SetForm(int id, UserControl form)
        {
            if (this.CheckID(id))
            {
                this.G_aryForms[id] = form;
            }

            return;
        }

        public  void SetMenuItem(int id, ToolStripMenuItem menuItem)
        {
            if (this.CheckID(id))
            {
                this.G_aryMenuForms[id] = menuItem;
                // The slot id is boxed into the item's Tag. A null menuItem is still stored in the
                // array, and then this line throws NullReferenceException.
                menuItem.Tag            = id;
            }

            return;
        }

        [return: MarshalAs(UnmanagedType.U1)]
		public bool CheckID(int id)
        {
            bool inRange;

            // With six slots, id 6 fails this second test and id -1 fails the first; ids 0 to 5
            // pass.
            if (id < 0)
            {
                inRange = false;
            }
            else if (id >= this.G_aryForms.Length)
            {
                inRange = false;
            }
            else
            {
                inRange = true;
            }

            return inRange;
        }

        public void FormVisible(int id, [MarshalAs(UnmanagedType.U1)] bool visible)
        {
            if (this.CheckID(id))
            {
                if (this.G_aryForms[id] != null)
                {
                    this.G_aryForms[id].Visible = visible;
                }

                if (this.G_aryMenuForms[id] != null)
                {
                    this.G_aryMenuForms[id].Checked = visible;
                }
            }

            return;
        }
        
        public void FormsVisibleDefault()
        {
            int i = 0;

            while (i < this.G_aryForms.Length)
            {
                this.FormVisible(i, true);
                ++i;
            }
            
            return;
        }

        [return: MarshalAs(UnmanagedType.U1)]
		public bool IsFormVisible(int id)
        {
            // Nothing is checked here: an id outside 0 to 5 throws IndexOutOfRangeException, and
            // an empty slot throws NullReferenceException.
            return this.G_aryForms[id].Visible;
        }

        /// <summary>
        /// Puts every registered panel back into its slot: docked to fill it and in front of
        /// anything else there, such as the panels of a file opened before.
        /// </summary>
        public void UpdateLocation()
        {
            // Slots are handled in index order, so when several panels share a parent, the highest
            // registered slot ends up in front.
            foreach (UserControl form in this.G_aryForms)
            {
                if (form != null)
                {
                    form.Dock = DockStyle.Fill;
                    form.BringToFront();
                }
            }

            return;
        }
    }
}
