/*
 * A progress window that other threads drive through internal members, each of which marshals to
 * the UI thread before touching controls. Callers set the maximum, value, text and an infinite
 * mode, and add log lines. Closing is gated by requestCloseByLoad: the internal Close sets it, and
 * the FormClosing handler cancels any close made without it. A closed form disposes itself, and
 * IsAlive then makes later updates return early. The stop button only raises a request flag on
 * InnerProgress2.Progress after the user confirms.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Ixneren.Tools.Windows.Forms
{
    /// <summary>
    /// Progressform
    /// </summary>
    public class InnerProgressForm2 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static, so every instance of the form writes to the same trace source, and replacing it
        /// affects all of them.
        /// </summary>
        public static TraceS TraceS
        {
            get => traceS;
            set { traceS = value;}
        }

        /// <summary>
        /// TraceSource name for do Trace
        /// </summary>
        public const string ProgressTraceSourceName = "ToolsInnerProgress";

        /// <summary>
        /// Resolved once per type from ProgressTraceSourceName when the class is first used.
        /// </summary>
        static TraceS traceS = Ixneren.Tools.TraceS.GetTrace(ProgressTraceSourceName);
        private Label lblText;
        private Label lblCounter;
        private ProgressBar prgProgress;
        private Button btnStop;
        private TextBox txtLog;
        private Button btnLog;
        private PictureBox picInfinite;

        /// <summary>
        /// Set true only at the end of Load, and reset to false in FormClosed.
        /// </summary>
        bool isShowed = false;
        /// <summary>
        /// Informs if the form is shown
        /// </summary>
        public bool IsShowed => isShowed;

        /// <summary>
        /// Determinate if Progressform is closed
        /// </summary>
        internal bool IsClosed => isClosed;

        bool isClosed = false;

        /// <summary>
        /// Request to close the form when it is loaded
        /// </summary>
        public bool RequestCloseByLoad
        {
            get => requestCloseByLoad;
            set => requestCloseByLoad = value;
        }

        /// <summary>
        /// If form must be activated after load
        /// </summary>
        public bool ActivateForm
        {
            get => activateForm;
            set => activateForm = value;
        }

        /// <summary>
        /// True means a close has been requested through the internal Close, so FormClosing lets
        /// the close through instead of cancelling it.
        /// </summary>
        bool requestCloseByLoad = false;
        bool activateForm = true;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// If a close was requested before the form was shown, the form closes at once. It still
        /// logs the start entry and marks itself as shown.
        /// </summary>
        private void Progress_Load(object sender, EventArgs e)
        {
            try
            {
                isClosed = false;
                if (requestCloseByLoad)
                    base.Close();
                else
                {
                    if (activateForm)
                        this.Activate();
                }
                ProgressAddLog("Spustenie");
                isShowed = true;
            }
            catch (Exception exp)
            {
                // Exceptions here and in the other handlers are only traced and not rethrown, so a
                // failing UI update never reaches the caller.
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }
        private void button1_Click(object sender, EventArgs e)
        {
            // Calls the internal Close declared below, not Form.Close, so the close request flag
            // is set and the close is not cancelled.
            Close();
        }

        private void Progress_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A close from the title bar or Alt+F4 leaves the flag false and is cancelled, so
                // the user cannot dismiss the window while work runs.
                if ( requestCloseByLoad == false)
                    e.Cancel = true;
                else
                    this.Visible = false;
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        /// <summary>
        /// The form disposes itself once closed, so an instance cannot be shown again. After this,
        /// IsAlive returns false and every update method returns without effect.
        /// </summary>
        private void ProgressForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                isClosed = true;
                this.requestCloseByLoad = false;
                this.isShowed = false;
                this.Dispose();
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        /// <summary>
        /// Hides Form.Close, so only calls made through an InnerProgressForm2 reference take this
        /// path. From a worker thread the close is queued on the UI thread, and the caller does not
        /// wait.
        /// </summary>
        internal new void Close()
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new CloseHandler(this.Close));
                    return;
                }
                this.Visible = false;
                // Must be set before base.Close, otherwise FormClosing would cancel the close.
                this.requestCloseByLoad = true;
                // Skips the close if the form has already been disposed.
                if (IsAlive)
                base.Close();
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        void ThisText(string text) => this.Text = text;

        private void btnStop_Click(object sender, EventArgs e)
        {
            Stop();
        }

        private void Stop()
        {
            try
            {
                // Only a Yes answer raises the request; the default button is No. The form does
                // not close here, and the operation itself must react to the flag.
                if (MessageBox.Show("Naozaj si prajete prerušiť operáciu?", "Prerušenie operácie",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    InnerProgress2.Progress.ProgressRequestToClose = true;
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        private void btnLog_Click(object sender, EventArgs e)
        {
            try
            {
                // Toggles between a collapsed height of 122 and an expanded height of 272, with
                // 155 as the dividing line. For example, at height 122 the form grows to 272.
                Size = new System.Drawing.Size(this.Size.Width, this.Size.Height > 155 ? 122 : 272);
                // Reads the height after the resize. At 272 the button text shows the collapse
                // arrow, and at 122 it shows the expand arrow.
                btnLog.Text = this.Size.Height > 155 ? "Viac <<" : "Viac >>";
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        internal delegate void ProgressIntHandler(int i);

        private void InvokeProgressMaximum(int max)
        {
            try
            {
                if (!InvokeRequired)
                {
                    if (IsAlive == false)
                        return;
                    prgProgress.Maximum = max;
                    // The counter appears only with a non-zero maximum and a visible bar. In
                    // infinite mode the bar is hidden, so the counter stays hidden too.
                    lblCounter.Visible = (max != 0 && prgProgress.Visible);
                    this.Refresh();
                }
                else
                {
                    // Invoke blocks the calling thread until the UI thread has applied the
                    // maximum, so a value set afterwards is checked against the new range.
                    this.Invoke(new ProgressIntHandler(InvokeProgressMaximum), new object[] { max });
                }
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        internal int ProgressMaximum
        {
            set => InvokeProgressMaximum(value);
        }


        internal delegate void ProgressInt2Handler(int i, InnerProgressValueCollection innerProgresses);

        /// <summary>
        /// newVal must lie within the bar's range. Otherwise ProgressBar.Value throws
        /// ArgumentOutOfRangeException, which is traced and leaves the display unchanged.
        /// </summary>
        internal void SetProgressValue(int newVal, InnerProgressValueCollection innerProgresses)
        {
            try
            {
                if (!InvokeRequired)
                {
                    if (IsAlive == false)
                        return;
                    // A null collection resets the bar, the counter and the caption to zero.
                    if (innerProgresses != null)
                    {
                        prgProgress.Value = newVal;

                        // This treats newVal as parts per million of MaxValue: MaxValue / (1,000,000
                        // / newVal) = MaxValue * newVal / 1,000,000. For example, 250000 with
                        // MaxValue 80 gives 20, shown as "20 / 80". A zero newVal is handled apart so
                        // the division by it is skipped.
                        double counterValue = (newVal == 0 ? 0 : innerProgresses.MaxValue / ((double)InnerProgressValueCollection.MaximumProgressValue / newVal));

                        TraceS.TraceInformation("Before2ProgressValue: IPVC:{0},val:{1},IPVCMax:{2}", innerProgresses.Count, newVal, innerProgresses.MaxValue);

                        string counterText = $"{(int)counterValue} / {innerProgresses.MaxValue}";

                        // Guards the division below. The decimal cast keeps the fraction before
                        // the multiplication. For example, 30 of 120 gives 0.25, then 25, instead
                        // of 0 from integer division.
                        if (prgProgress.Maximum != 0)
                        {
                            Text = $"{(int)((decimal)newVal / prgProgress.Maximum * 100)}% Priebehu";
                        }
                        lblCounter.Text = counterText;

                        TraceS.TraceInformation("AfterProgressValue: IPVC:{0},val:{1},text:{2},IPVCMax:{3}", innerProgresses.Count, newVal, counterText, innerProgresses.MaxValue);
                    }
                    else
                    {
                        prgProgress.Value = 0;
                        lblCounter.Text = "0 / 0";
                        Text = "0% Priebehu";
                    }
                    this.Refresh();
                }
                else
                {
                    // BeginInvoke queues the update and returns at once, so a worker is not held
                    // up by repainting.
                    this.BeginInvoke(new ProgressInt2Handler(SetProgressValue), new object[] { newVal, innerProgresses });
                }
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        internal delegate void ProgressStringHandler(string text);

        /// <summary>
        /// Each branch has its own try, so a failure to queue the call from a worker thread is
        /// traced as well.
        /// </summary>
        private void InvokeProgressText(string text)
        {
            if (!InvokeRequired)
            {
                try
                {
                    if (IsAlive == false)
                        return;
                    lblText.Text = text;
                    this.Refresh();
                }
                catch (Exception exp)
                {
                    TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
                }

            }
            else
            {
                try
                {
                    this.BeginInvoke(new ProgressStringHandler(InvokeProgressText), new object[] { text });
                }
                catch (Exception exp)
                {
                    TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
                }

            }
        }

        internal string ProgressText
        {
            set => InvokeProgressText(value);
        }

        private delegate void ProgressSetInfiniteHandler(bool infinite);

        /// <summary>
        /// Infinite mode swaps the determinate bar and counter for an animated image in the same
        /// place. Turning it off clears the image.
        /// </summary>
        internal void ProgressSetInfinite(bool infinite)
        {
            try
            {
                if (InvokeRequired == false)
                {
                    TraceS.TraceInformation("SetInfinite: {0}", infinite);
                    prgProgress.Visible = !infinite;
                    lblCounter.Visible = !infinite;
                    picInfinite.Image = infinite ? Properties.Resources.progress : null;
                    picInfinite.Visible = infinite;
                }
                else
                {
                    // Invoke blocks the caller, so the swap has finished before the caller
                    // continues.
                    this.Invoke(new ProgressSetInfiniteHandler(ProgressSetInfinite), new object[] { infinite });
                }
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        /// <summary>
        /// Unlike the other updates, this does not check IsAlive.
        /// </summary>
        internal void ProgressAddLog(string log)
        {
            try
            {
                if (!InvokeRequired)
                {
                    // Each entry is prepended with a millisecond timestamp, so the newest entry is
                    // at the top.
                    txtLog.Text = DateTime.Now.ToString("dd.MM.yy HH:mm:ss.fff: ") + log + "\r\n" + txtLog.Text;
                    txtLog.Refresh();
                }
                else
                {
                    this.BeginInvoke(new ProgressStringHandler(ProgressAddLog), new object[] { log });
                }
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        private delegate void CloseHandler();

        public InnerProgressForm2()
        {
            InitializeComponent();
        }

        #region Thread finitions

        /// <summary>
        /// Makes Text settable from any thread. Off the UI thread the value is queued through
        /// ThisText, so a read right after such a set may still return the old caption.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                if (!this.InvokeRequired)
                    base.Text = value;
                else
                    this.BeginInvoke(new ProgressStringHandler(ThisText), new object[] { value });
            }
        }
        /// <summary>
        /// Declared with new, not override, so only calls through an InnerProgressForm2 reference
        /// are marshalled. Calls through a Form or Control reference reach base.Visible directly.
        /// </summary>
        internal new bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                if (!this.InvokeRequired)
                    base.Visible = value;
                else
                    this.BeginInvoke(new SetVisible(this.SetVisibleForm), new object[] { value });
            }
        }

        private void SetVisibleForm(bool val)
        {
            try
            {
                base.Visible = val;
            }
            catch (Exception exp)
            {
                TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", exp);
            }
        }

        private delegate void SetVisible(bool val);

        /// <summary>
        /// Only reports whether the form has been disposed. It does not say whether the form has
        /// been shown or is visible.
        /// </summary>
        internal bool IsAlive
        {
            get
            {
                try
                {
                    return !this.IsDisposed;
                }
                catch (Exception ex)
                {
                    TraceS.TraceError($"{DateTime.Now.ToString()}: {{0}}", ex);
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on the managed path (disposing true) and only when it
            // was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InnerProgressForm2));
            this.prgProgress = new System.Windows.Forms.ProgressBar();
            this.lblText = new System.Windows.Forms.Label();
            this.lblCounter = new System.Windows.Forms.Label();
            this.btnStop = new System.Windows.Forms.Button();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnLog = new System.Windows.Forms.Button();
            this.picInfinite = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picInfinite)).BeginInit();
            this.SuspendLayout();
            // 
            // prgProgress
            // 
            this.prgProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.prgProgress.BackColor = System.Drawing.SystemColors.Control;
            this.prgProgress.ForeColor = System.Drawing.Color.Black;
            this.prgProgress.Location = new System.Drawing.Point(3, 46);
            this.prgProgress.Name = "prgProgress";
            this.prgProgress.Size = new System.Drawing.Size(345, 23);
            this.prgProgress.Step = 1;
            this.prgProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.prgProgress.TabIndex = 2;
            // 
            // lblText
            // 
            this.lblText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.lblText.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblText.Location = new System.Drawing.Point(5, 7);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(343, 34);
            this.lblText.TabIndex = 0;
            this.lblText.Text = "Inicializácia...";
            // 
            // lblCounter
            // 
            this.lblCounter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCounter.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCounter.Location = new System.Drawing.Point(254, 29);
            this.lblCounter.Name = "lblCounter";
            this.lblCounter.Size = new System.Drawing.Size(97, 17);
            this.lblCounter.TabIndex = 1;
            this.lblCounter.Text = "0 / 0";
            this.lblCounter.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblCounter.Visible = false;
            // 
            // btnStop
            // 
            this.btnStop.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnStop.Location = new System.Drawing.Point(176, 71);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(66, 23);
            this.btnStop.TabIndex = 4;
            this.btnStop.Text = "Prerušiť";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.Location = new System.Drawing.Point(3, 96);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(345, 0);
            this.txtLog.TabIndex = 5;
            this.txtLog.WordWrap = false;
            // 
            // btnLog
            // 
            this.btnLog.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnLog.Location = new System.Drawing.Point(104, 71);
            this.btnLog.Name = "btnLog";
            this.btnLog.Size = new System.Drawing.Size(66, 23);
            this.btnLog.TabIndex = 3;
            this.btnLog.Text = "Viac >>";
            this.btnLog.UseVisualStyleBackColor = true;
            this.btnLog.Click += new System.EventHandler(this.btnLog_Click);
            // 
            // picInfinite
            // 
            this.picInfinite.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.picInfinite.Location = new System.Drawing.Point(3, 46);
            this.picInfinite.Name = "picInfinite";
            this.picInfinite.Size = new System.Drawing.Size(345, 23);
            this.picInfinite.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picInfinite.TabIndex = 6;
            this.picInfinite.TabStop = false;
            this.picInfinite.Visible = false;
            // 
            // InnerProgressForm2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(351, 95);
            this.Controls.Add(this.picInfinite);
            this.Controls.Add(this.btnLog);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.lblCounter);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.prgProgress);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "InnerProgressForm2";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Priebeh...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Progress_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ProgressForm_FormClosed);
            this.Load += new System.EventHandler(this.Progress_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picInfinite)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
