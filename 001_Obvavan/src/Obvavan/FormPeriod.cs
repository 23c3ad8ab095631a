namespace Obvavan
{
    using System.Windows.Forms;

    /// <summary>
    /// Picks the start and stop of the shown period.
    /// </summary>
    internal class FormPeriod : Form
    {
        public void Init(Period period) { }
    }
}
