/*
 * Lets the user edit a start and stop inside a Period's absolute range. Init must run before the
 * dialog is shown: it keeps the Period, derives the bounds G_min and G_max, and loads both
 * pickers. While the user edits, each picker's ValueChanged pulls its value back into those
 * bounds. OK then checks order and range again against the Period before writing both values, and
 * the Cancel button closes the dialog through its own DialogResult.
 */
namespace Obvavan
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Picks the start and stop of the shown period. OK writes the user bounds back into the
    /// Period given to Init; Cancel leaves it as it was.
    /// </summary>
    internal class FormPeriod : Form
    {
        private Label lbStart;
        private Label lbStop;
        private DateTimePicker dtpStart;
        private DateTimePicker dtpStop;
        private Button btnOk;
        private Button btnCancel;
        /// <summary>
        /// Null until Init, and both handlers return at once while it is null, so picker changes
        /// made before Init are neither clamped nor accepted.
        /// </summary>
        private Period G_period;
        private DateTime G_min;
        private DateTime G_max;

        public FormPeriod()
        {
            bool initialized = false;

            try
            {
                this.InitializeComponent();
                initialized = true;
            }
            finally
            {
                // If InitializeComponent throws, the half-built form is disposed here and the
                // exception still leaves the constructor.
                if (!initialized) { base.Dispose(true); }
            }
        }

        private void InitializeComponent()
        {
            this.lbStart = new Label();
            this.lbStop = new Label();
            this.dtpStart = new DateTimePicker();
            this.dtpStop = new DateTimePicker();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            base.SuspendLayout();
            this.lbStart.AutoSize = true;
            this.lbStart.Location = new Point(12, 18);
            this.lbStart.Name = "lbStart";
            this.lbStart.Text = "Начало:";
            this.lbStop.AutoSize = true;
            this.lbStop.Location = new Point(12, 50);
            this.lbStop.Name = "lbStop";
            this.lbStop.Text = "Окончание:";
            this.dtpStart.Format = DateTimePickerFormat.Custom;
            this.dtpStart.CustomFormat = "yyyy.MM.dd HH:mm:ss";
            this.dtpStart.Location = new Point(90, 14);
            this.dtpStart.Name = "dtpStart";
            this.dtpStart.Size = new Size(170, 20);
            this.dtpStart.TabIndex = 0;
            this.dtpStart.ValueChanged += new EventHandler(this.dtp_ValueChanged);
            this.dtpStop.Format = DateTimePickerFormat.Custom;
            this.dtpStop.CustomFormat = "yyyy.MM.dd HH:mm:ss";
            this.dtpStop.Location = new Point(90, 46);
            this.dtpStop.Name = "dtpStop";
            this.dtpStop.Size = new Size(170, 20);
            this.dtpStop.TabIndex = 1;
            this.dtpStop.ValueChanged += new EventHandler(this.dtp_ValueChanged);
            this.btnOk.Location = new Point(104, 84);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(185, 84);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Отмена";
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(274, 120);
            this.Controls.Add(this.lbStart);
            this.Controls.Add(this.lbStop);
            this.Controls.Add(this.dtpStart);
            this.Controls.Add(this.dtpStop);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.Name = "FormPeriod";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Время начала и окончания";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Keeps the reference and bounds both pickers by the Period's absolute start and stop
        /// (the stop is raised to the start if it is earlier). The bounds are kept by clamping
        /// in ValueChanged, not by MinDate/MaxDate: Mono's picker throws from its own key
        /// handler when a typed part leaves MinDate/MaxDate, and the program then hangs.
        /// </summary>
        public void Init(Period period)
        {
            this.G_period = period;
            this.G_min = period.AbsStart();
            this.G_max = period.AbsStop();
            // Example: AbsStart 10:00 and AbsStop 09:00 give G_max 10:00, so both pickers can only
            // show 10:00.
            if (this.G_max < this.G_min)
            {
                this.G_max = this.G_min;
            }
            // G_period and the bounds are set before the pickers, so the ValueChanged raised here
            // already clamps with the new range; the values are clamped before they are assigned,
            // so the handler finds nothing to change.
            this.dtpStart.Value = this.Clamp(period.UserAbsStart(), this.G_min, this.G_max);
            this.dtpStop.Value = this.Clamp(period.UserAbsStop(), this.G_min, this.G_max);
        }

        private void dtp_ValueChanged(object sender, EventArgs e)
        {
            DateTimePicker picker = (DateTimePicker)sender;
            DateTime clamped;

            if (this.G_period == null)
            {
                return;
            }
            clamped = this.Clamp(picker.Value, this.G_min, this.G_max);
            // Assigning Value raises ValueChanged again, and that nested call finds the value in
            // range and stops.
            if (clamped != picker.Value)
            {
                picker.Value = clamped;
            }
        }

        private DateTime Clamp(DateTime dt, DateTime min, DateTime max)
        {
            if (dt < min)
            {
                return min;
            }
            if (dt > max)
            {
                return max;
            }
            return dt;
        }

        /// <summary>
        /// A refused range leaves the dialog open with DialogResult None. The range is checked
        /// before the Period is written, so a refused range leaves the Period as it was.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            DateTime start, stop;

            // btnOk has no DialogResult of its own, so OK closes the dialog only when the last
            // line of this method sets it.
            this.DialogResult = DialogResult.None;
            if (this.G_period == null)
            {
                return;
            }
            start = this.dtpStart.Value;
            stop = this.dtpStop.Value;
            if (stop < start)
            {
                MessageBox.Show(this, "Время окончания раньше времени начала.", this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The bounds are read from the Period again here, not from G_min and G_max.
            if (start < this.G_period.AbsStart() || stop > this.G_period.AbsStop())
            {
                MessageBox.Show(this, "Время должно быть в пределах записей: с "
                    + this.G_period.AbsStart().ToString("yyyy.MM.dd HH:mm:ss") + " по "
                    + this.G_period.AbsStop().ToString("yyyy.MM.dd HH:mm:ss") + ".", this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Because of the short-circuit, SetUserAbsStop is called only when SetUserAbsStart did
            // not return -1.
            if (this.G_period.SetUserAbsStart(start) == -1 || this.G_period.SetUserAbsStop(stop) == -1)
            {
                MessageBox.Show(this, "Не удалось установить период.", this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
