namespace Obvavan
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Resources;

    public class FormAbout : Form
    {
        private Label lbVersion;
        private Label label2;
        private Label lbSoftName;
        private Label lbCompany;
        private TextBox textBox1;
        private PictureBox pictureBox1;
        private Container components;

        public FormAbout()
        {
            // Stays false if InitializeComponent or SetVersion throws, so the finally block
            // disposes the half-built form before the exception leaves the constructor.
            bool initialized = false;

            try
            {
                this.InitializeComponent();
                this.SetVersion();
                initialized = true;
            }
            finally
            {
                if (!initialized) { base.Dispose(true); }
            }

            return;
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
            
            return;
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = null;

            resources = new ComponentResourceManager(typeof(FormAbout));
            this.lbVersion = new Label();
            this.label2 = new Label();
            this.lbSoftName = new Label();
            this.lbCompany = new Label();
            this.textBox1 = new TextBox();
            this.pictureBox1 = new PictureBox();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            base.SuspendLayout();
            this.lbVersion.AutoSize = true;
            this.lbVersion.Location = new Point(133, 243);
            this.lbVersion.Name = "lbVersion";
            this.lbVersion.Size = new Size(50, 13);
            this.lbVersion.TabIndex = 0;
            this.lbVersion.Text = "lbVersion";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(91, 243);
            this.label2.Name = "label2";
            this.label2.Size = new Size(47, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Версия:";
            this.lbSoftName.AutoSize = true;
            this.lbSoftName.Font = new Font("Microsoft Sans Serif", 18f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            this.lbSoftName.Location = new Point(82, 66);
            this.lbSoftName.Name = "lbSoftName";
            this.lbSoftName.Size = new Size(136, 29);
            this.lbSoftName.TabIndex = 2;
            this.lbSoftName.Text = "Инфо 2014";
            this.lbSoftName.TextAlign = ContentAlignment.TopCenter;
            this.lbSoftName.Click += new EventHandler(lbSoftName_Click);
            this.lbCompany.AutoSize = true;
            this.lbCompany.Location = new Point(65, 280);
            this.lbCompany.Name = "lbCompany";
            this.lbCompany.Size = new Size(153, 13);
            this.lbCompany.TabIndex = 3;
            this.lbCompany.Text = "© 2014-2015  ООО «CALMETIX» ";
            this.textBox1.BackColor = Color.White;
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.HideSelection = false;
            this.textBox1.Location = new Point(36, 131);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(238, 88);
            this.textBox1.TabIndex = 4;
            this.textBox1.TabStop = false;
            this.textBox1.Text = "Программа для просмотра журнала истории работы станции управления «Misatec» с контроллером КСУ-3. Совместима с файлами журналов прошивки КСУ-3 версии 140519-171 и выше.";
            this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(64, 64);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
            this.ClientSize = new Size(300, 354);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.lbCompany);
            this.Controls.Add(this.lbVersion);
            this.Controls.Add(this.lbSoftName);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.Name = "FormAbout";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "О программе";
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
            return;
        }

        public void SetVersion()
        {
            // Replaces the "lbVersion" placeholder set by InitializeComponent, so it must run
            // after that call, once lbVersion is no longer null.
            this.lbVersion.Text = "1.10.00";
            return;
        }

        private void lbSoftName_Click(object sender, EventArgs e)
        {

        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            try
            {
                // With disposing true the components go first, and base.Dispose(true) still runs
                // in the finally even if that throws; with false only base.Dispose(false) runs.
                if (disposing)
                {
                    this.DisposeComponents();
                }
                else
                {
                    base.Dispose(false);
                }
            }
            finally
            {
                if (disposing) { base.Dispose(true); }
            }

        }
    }
}
