/*
 * Shows a borderless dialog with a label, a progress bar and a Cancel button that closes it. The
 * bar works as a busy indicator: a BackgroundWorker loop reports every 50 ms until cancelled, and
 * each report moves the bar one step, wrapping from 10 back to 0.
 */
namespace nsDBView.nsProgressBar
{
    using System;
    using System.Windows.Forms;
    using System.Windows;
    using System.ComponentModel;
    using System.Threading;

    public partial class FormProgressBar : Form
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.progressBarProgress = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelProgress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBarProgress
            // 
            this.progressBarProgress.Location = new System.Drawing.Point(12, 72);
            this.progressBarProgress.Name = "progressBarProgress";
            this.progressBarProgress.Size = new System.Drawing.Size(328, 23);
            this.progressBarProgress.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.Location = new System.Drawing.Point(125, 109);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(108, 37);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelProgress.Location = new System.Drawing.Point(12, 33);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(76, 20);
            this.labelProgress.TabIndex = 2;
            this.labelProgress.Text = "Progress:";
            // 
            // FormProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 158);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBarProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormProgressBar";
            this.Text = "progressBar";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormProgressBar_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private System.ComponentModel.IContainer components = null;
        private ProgressBar progressBarProgress;
        private Button buttonCancel;
        private Label labelProgress;
        private BackgroundWorker bw;

        public FormProgressBar()
        {
            InitializeComponent();
            // The form becomes visible as soon as it is constructed, before the bar range is set,
            // so callers need not call Show.
            this.Show();
            // configure progress bar
            progressBarProgress.Minimum = 0;
            progressBarProgress.Maximum = 10;
            progressBarProgress.Value = 0;
            // start the busy loop that moves the bar
            bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Loops until cancellation is requested, then sets e.Cancel so the run completes as
        /// cancelled.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i = 0;

            while (true)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                else
                {
                    i++;
                    Thread.Sleep(50);
                    worker.ReportProgress(i);
                }
            }
        }

        /// <summary>
        /// The reported value is ignored, so with Maximum 10 it takes eleven reports, about 550 ms,
        /// to sweep from 0 to 10 and back to 0.
        /// </summary>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (progressBarProgress.Value < progressBarProgress.Maximum)
                progressBarProgress.Value += 1;
            else
                progressBarProgress.Value = 0;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FormProgressBar_FormClosing(object sender, FormClosingEventArgs e)
        {
            bw.CancelAsync();
        }
    }
}
