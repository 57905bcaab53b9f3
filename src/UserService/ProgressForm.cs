/*
 * Each update is posted with BeginInvoke to the thread that owns the form's handle and returns at
 * once; calls made before the handle exists are dropped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.UserService
{
    /// <summary>
    /// Progress window of a transfer. GenericWrangler shows it on a thread of its own, so every
    /// call is handed to that thread; a second CloseForm finds it closed and does nothing.
    /// </summary>
    public class ProgressForm : WranglerForm
    {
        private Label lblText;
        private ProgressBar pbProgress;

        public ProgressForm()
        {
            InitializeComponent();
        }

        public override void SetText(string Text)
        {
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(delegate { lblText.Text = Text; }));
        }

        public override void SetProgress(int Max, int Current)
        {
            // Maximum is set before Value because Value must lie within 0..Maximum: going to Max
            // 200 and Current 150 from a Maximum of 100 would throw if Value were set first.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(delegate { pbProgress.Maximum = Max; pbProgress.Value = Current; }));
        }

        public override void CloseForm()
        {
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(new MethodInvoker(Close));
        }

        private void InitializeComponent()
        {
            this.lblText = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(12, 12);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(268, 20);
            this.lblText.Text = "Transferring your preferences...";
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(12, 38);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(268, 20);
            this.pbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // ProgressForm
            // 
            this.ClientSize = new System.Drawing.Size(292, 70);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.pbProgress);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Codename: Dashboard";
            this.ResumeLayout(false);
        }
    }
}
