using System.Windows.Forms;

namespace Meltetix.Forms
{
    partial class frmConfig2
    {
        /// <summary>
        /// Required designer variable.

        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlPOS;
        private System.Windows.Forms.FolderBrowserDialog dlgBrowser;
        private System.Windows.Forms.GroupBox grpTCPIPServer;
        private System.Windows.Forms.TextBox txtPOSServerIP;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown nudPOSPort;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lblConfigTitle;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private MeltetixBorderPanel pnlMainPanel;
        private System.Windows.Forms.ToolTip tt;
        private System.Windows.Forms.Label lblVersion;

        /// <summary>
        /// Required method for Designer support - do not modify

        /// the contents of this method with the code editor.

        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfig2));
            this.dlgBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.ibtnClose = new Meltetix.Forms.ImageButton();
            this.ibtnSave = new Meltetix.Forms.ImageButton();
            this.ibtnShowPOSManager = new Meltetix.Forms.ImageButton();
            this.ibtnShowDevice = new Meltetix.Forms.ImageButton();
            this.cmnuDevice = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuAddDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeleteDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.txtPOSServerIP = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.nudPOSPort = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.btnTestServer = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRefreshServiceState = new System.Windows.Forms.Button();
            this.btnServiceRestart = new System.Windows.Forms.Button();
            this.btnServiceStop = new System.Windows.Forms.Button();
            this.btnServiceStart = new System.Windows.Forms.Button();
            this.lblServiceState = new System.Windows.Forms.Label();
            this.lblServiceAdminWarning = new System.Windows.Forms.Label();
            this.lblNotAdminRights = new System.Windows.Forms.Label();
            this.lblConfigTitle = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.ibtnQuestion = new Meltetix.Forms.ImageButton();
            this.pnlMainPanel = new Meltetix.Forms.MeltetixBorderPanel();
            this.pnlPOS = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.grpTCPIPServer = new System.Windows.Forms.GroupBox();
            this.pnlDevice = new System.Windows.Forms.Panel();
            this.tabDevices = new System.Windows.Forms.TabControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.ibtnContextMenuShow = new Meltetix.Forms.ImageButton();
            this.cmnuDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPOSPort)).BeginInit();
            this.pnlMainPanel.SuspendLayout();
            this.pnlPOS.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.grpTCPIPServer.SuspendLayout();
            this.pnlDevice.SuspendLayout();
            this.SuspendLayout();
            // 
            // tt
            // 
            this.tt.AutoPopDelay = 15000;
            this.tt.InitialDelay = 500;
            this.tt.ReshowDelay = 100;
            // 
            // ibtnClose
            // 
            this.ibtnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.ibtnClose.ButtonDisableImage = null;
            this.ibtnClose.ButtonImage = Meltetix.Properties.Resources.quit_32x32;
            this.ibtnClose.ButtonText = "Zatvoriť";
            this.ibtnClose.Location = new System.Drawing.Point(399, 12);
            this.ibtnClose.Name = "ibtnClose";
            this.ibtnClose.Size = new System.Drawing.Size(103, 36);
            this.ibtnClose.TabIndex = 36;
            this.ibtnClose.ToolTip = "Zatvoriť formulár bez uloženia nastavenia";
            this.tt.SetToolTip(this.ibtnClose, "Zatvoriť formulár bez uloženia nastavenia");
            this.ibtnClose.ButtonClick += new System.EventHandler(this.btnCancel_Click);
            this.ibtnClose.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            // 
            // ibtnSave
            // 
            this.ibtnSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.ibtnSave.ButtonDisableImage = null;
            this.ibtnSave.ButtonImage = Meltetix.Properties.Resources.save_32x32;
            this.ibtnSave.ButtonText = "Uložiť";
            this.ibtnSave.Location = new System.Drawing.Point(275, 12);
            this.ibtnSave.Name = "ibtnSave";
            this.ibtnSave.Size = new System.Drawing.Size(86, 36);
            this.ibtnSave.TabIndex = 35;
            this.ibtnSave.ToolTip = "Uložiť nastavenia a zatvoriť formulár";
            this.tt.SetToolTip(this.ibtnSave, "Uložiť nastavenia a zatvoriť formulár");
            this.ibtnSave.ButtonClick += new System.EventHandler(this.btnOk_Click);
            this.ibtnSave.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            // 
            // ibtnShowPOSManager
            // 
            this.ibtnShowPOSManager.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.ibtnShowPOSManager.ButtonDisableImage = null;
            this.ibtnShowPOSManager.ButtonImage = global::Meltetix.Properties.Resources.settings3_32x32;
            this.ibtnShowPOSManager.ButtonText = "Server";
            this.ibtnShowPOSManager.Location = new System.Drawing.Point(12, 12);
            this.ibtnShowPOSManager.Name = "ibtnShowPOSManager";
            this.ibtnShowPOSManager.Size = new System.Drawing.Size(100, 36);
            this.ibtnShowPOSManager.TabIndex = 33;
            this.ibtnShowPOSManager.ToolTip = "Nastavenie servera";
            this.tt.SetToolTip(this.ibtnShowPOSManager, "Server");
            this.ibtnShowPOSManager.ButtonClick += new System.EventHandler(this.btnShowPanel);
            this.ibtnShowPOSManager.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            // 
            // ibtnShowDevice
            // 
            this.ibtnShowDevice.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.ibtnShowDevice.ButtonDisableImage = null;
            this.ibtnShowDevice.ButtonImage = global::Meltetix.Properties.Resources.settings2_32x32;
            this.ibtnShowDevice.ButtonText = "Databanka";
            this.ibtnShowDevice.ContextMenuStrip = this.cmnuDevice;
            this.ibtnShowDevice.Location = new System.Drawing.Point(118, 12);
            this.ibtnShowDevice.Name = "ibtnShowDevice";
            this.ibtnShowDevice.Size = new System.Drawing.Size(130, 36);
            this.ibtnShowDevice.TabIndex = 34;
            this.ibtnShowDevice.ToolTip = "Nastavenia databánk";
            this.tt.SetToolTip(this.ibtnShowDevice, "Databanka");
            this.ibtnShowDevice.ButtonClick += new System.EventHandler(this.btnShowPanel);
            this.ibtnShowDevice.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            // 
            // cmnuDevice
            // 
            this.cmnuDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAddDevice,
            this.mnuDeleteDevice});
            this.cmnuDevice.Name = "cmnuDevice";
            this.cmnuDevice.Size = new System.Drawing.Size(197, 52);
            // 
            // mnuAddDevice
            // 
            this.mnuAddDevice.Name = "mnuAddDevice";
            this.mnuAddDevice.Size = new System.Drawing.Size(196, 24);
            this.mnuAddDevice.Text = "Pridať zariadenie";
            this.mnuAddDevice.Click += new System.EventHandler(this.mnuAddDevice_Click);
            // 
            // mnuDeleteDevice
            // 
            this.mnuDeleteDevice.Name = "mnuDeleteDevice";
            this.mnuDeleteDevice.Size = new System.Drawing.Size(196, 24);
            this.mnuDeleteDevice.Text = "Odobrať zariadenie";
            this.mnuDeleteDevice.Click += new System.EventHandler(this.mnuDeleteDevice_Click);
            // 
            // txtPOSServerIP
            // 
            this.txtPOSServerIP.Location = new System.Drawing.Point(113, 48);
            this.txtPOSServerIP.Name = "txtPOSServerIP";
            this.txtPOSServerIP.Size = new System.Drawing.Size(121, 20);
            this.txtPOSServerIP.TabIndex = 2;
            this.txtPOSServerIP.Text = "localhost";
            this.tt.SetToolTip(this.txtPOSServerIP, "IP (alebo názov) počítača, na ktorom je spustený lorviTo POS Manažér Server");
            this.txtPOSServerIP.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(4, 51);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(224, 23);
            this.label5.TabIndex = 4;
            this.label5.Text = "IP / názov servera";
            this.tt.SetToolTip(this.label5, "IP (alebo názov) počítača, na ktorom je spustený lorviTo POS Manažér Server");
            // 
            // nudPOSPort
            // 
            this.nudPOSPort.Location = new System.Drawing.Point(63, 23);
            this.nudPOSPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nudPOSPort.Name = "nudPOSPort";
            this.nudPOSPort.Size = new System.Drawing.Size(59, 20);
            this.nudPOSPort.TabIndex = 5;
            this.tt.SetToolTip(this.nudPOSPort, "Komunikačný port, na ktorom je spustený lorviTo POS Manažér Server");
            this.nudPOSPort.Value = new decimal(new int[] {
            21209,
            0,
            0,
            0});
            this.nudPOSPort.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            this.nudPOSPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmConfig2_KeyPress);
            // 
            // label9
            // 
            this.label9.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label9.Location = new System.Drawing.Point(4, 25);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(224, 23);
            this.label9.TabIndex = 4;
            this.label9.Text = "TCP port";
            this.tt.SetToolTip(this.label9, "TCP port, na ktorom je spustený lorviTo POS Manažér Server");
            // 
            // btnTestServer
            // 
            this.btnTestServer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnTestServer.Location = new System.Drawing.Point(128, 20);
            this.btnTestServer.Name = "btnTestServer";
            this.btnTestServer.Size = new System.Drawing.Size(75, 23);
            this.btnTestServer.TabIndex = 6;
            this.btnTestServer.Text = "Test otv.";
            this.tt.SetToolTip(this.btnTestServer, "Test otvorenia a zastavenia servera.");
            this.btnTestServer.UseVisualStyleBackColor = true;
            this.btnTestServer.Click += new System.EventHandler(this.btnTestServer_Click);
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(6, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(224, 23);
            this.label1.TabIndex = 5;
            this.label1.Text = "Aktuálny stav služby:";
            this.tt.SetToolTip(this.label1, "Aktuálny stav služby");
            // 
            // btnRefreshServiceState
            // 
            this.btnRefreshServiceState.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRefreshServiceState.Location = new System.Drawing.Point(251, 57);
            this.btnRefreshServiceState.Name = "btnRefreshServiceState";
            this.btnRefreshServiceState.Size = new System.Drawing.Size(75, 23);
            this.btnRefreshServiceState.TabIndex = 7;
            this.btnRefreshServiceState.Text = "Akt. stav";
            this.tt.SetToolTip(this.btnRefreshServiceState, "Aktualizuj stav služby");
            this.btnRefreshServiceState.UseVisualStyleBackColor = true;
            this.btnRefreshServiceState.Click += new System.EventHandler(this.btnRefreshServiceState_Click);
            // 
            // btnServiceRestart
            // 
            this.btnServiceRestart.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnServiceRestart.Location = new System.Drawing.Point(171, 57);
            this.btnServiceRestart.Name = "btnServiceRestart";
            this.btnServiceRestart.Size = new System.Drawing.Size(75, 23);
            this.btnServiceRestart.TabIndex = 7;
            this.btnServiceRestart.Text = "Reštart";
            this.tt.SetToolTip(this.btnServiceRestart, "Reštartuj službu");
            this.btnServiceRestart.UseVisualStyleBackColor = true;
            this.btnServiceRestart.Click += new System.EventHandler(this.btnServiceRestart_Click);
            // 
            // btnServiceStop
            // 
            this.btnServiceStop.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnServiceStop.Location = new System.Drawing.Point(90, 57);
            this.btnServiceStop.Name = "btnServiceStop";
            this.btnServiceStop.Size = new System.Drawing.Size(75, 23);
            this.btnServiceStop.TabIndex = 7;
            this.btnServiceStop.Text = "Zastaviť";
            this.tt.SetToolTip(this.btnServiceStop, "Zastav službu");
            this.btnServiceStop.UseVisualStyleBackColor = true;
            this.btnServiceStop.Click += new System.EventHandler(this.btnServiceStop_Click);
            // 
            // btnServiceStart
            // 
            this.btnServiceStart.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnServiceStart.Location = new System.Drawing.Point(9, 57);
            this.btnServiceStart.Name = "btnServiceStart";
            this.btnServiceStart.Size = new System.Drawing.Size(75, 23);
            this.btnServiceStart.TabIndex = 7;
            this.btnServiceStart.Text = "Spustiť";
            this.tt.SetToolTip(this.btnServiceStart, "Slusti službu");
            this.btnServiceStart.UseVisualStyleBackColor = true;
            this.btnServiceStart.Click += new System.EventHandler(this.btnServiceStart_Click);
            // 
            // lblServiceState
            // 
            this.lblServiceState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblServiceState.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblServiceState.Location = new System.Drawing.Point(133, 23);
            this.lblServiceState.Name = "lblServiceState";
            this.lblServiceState.Size = new System.Drawing.Size(421, 36);
            this.lblServiceState.TabIndex = 6;
            this.lblServiceState.Text = "neznámy";
            this.tt.SetToolTip(this.lblServiceState, "Aktuálny stav služby");
            // 
            // lblServiceAdminWarning
            // 
            this.lblServiceAdminWarning.AutoSize = true;
            this.lblServiceAdminWarning.ForeColor = System.Drawing.Color.Red;
            this.lblServiceAdminWarning.Location = new System.Drawing.Point(6, 38);
            this.lblServiceAdminWarning.Name = "lblServiceAdminWarning";
            this.lblServiceAdminWarning.Size = new System.Drawing.Size(290, 15);
            this.lblServiceAdminWarning.TabIndex = 8;
            this.lblServiceAdminWarning.Text = "Ovládať službu môžete len s právami administrátora";
            this.tt.SetToolTip(this.lblServiceAdminWarning, "Konfigurácia nie je spustená s právami administrátora, preto nie je možné ovládať" +
        " službu.");
            // 
            // lblNotAdminRights
            // 
            this.lblNotAdminRights.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNotAdminRights.AutoSize = true;
            this.lblNotAdminRights.BackColor = System.Drawing.Color.White;
            this.lblNotAdminRights.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.830189F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblNotAdminRights.ForeColor = System.Drawing.Color.Red;
            this.lblNotAdminRights.Location = new System.Drawing.Point(261, 82);
            this.lblNotAdminRights.Name = "lblNotAdminRights";
            this.lblNotAdminRights.Size = new System.Drawing.Size(339, 17);
            this.lblNotAdminRights.TabIndex = 8;
            this.lblNotAdminRights.Text = "Konfigurácia nie je pustená s právami administrátora";
            this.tt.SetToolTip(this.lblNotAdminRights, resources.GetString("lblNotAdminRights.ToolTip"));
            this.lblNotAdminRights.Visible = false;
            // 
            // lblConfigTitle
            // 
            this.lblConfigTitle.AutoSize = true;
            this.lblConfigTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.854546F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblConfigTitle.ForeColor = System.Drawing.Color.White;
            this.lblConfigTitle.Location = new System.Drawing.Point(13, 50);
            this.lblConfigTitle.Name = "lblConfigTitle";
            this.lblConfigTitle.Size = new System.Drawing.Size(76, 15);
            this.lblConfigTitle.TabIndex = 6;
            this.lblConfigTitle.Text = "Konfigurácia";
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label11.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.label11.Font = new System.Drawing.Font("Verdana", 9.818182F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label11.ForeColor = System.Drawing.Color.White;
            this.label11.Location = new System.Drawing.Point(467, 16);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(144, 33);
            this.label11.TabIndex = 5;
            this.label11.Text = "Konfigurácia";
            this.label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVersion.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.lblVersion.Font = new System.Drawing.Font("Arial", 7.854546F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblVersion.ForeColor = System.Drawing.Color.White;
            this.lblVersion.Location = new System.Drawing.Point(445, 489);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(174, 20);
            this.lblVersion.TabIndex = 9;
            this.lblVersion.Text = "v. 1.2.3.0";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(362, 514);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(58, 21);
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "Uložiť";
            this.btnOk.Visible = false;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            this.btnOk.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(423, 514);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(58, 21);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Zatvoriť";
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.78182F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label12.ForeColor = System.Drawing.Color.White;
            this.label12.Location = new System.Drawing.Point(259, 12);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(15, 36);
            this.label12.TabIndex = 2;
            this.label12.Text = "|";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ibtnQuestion
            // 
            this.ibtnQuestion.AutoSize = true;
            this.ibtnQuestion.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.ibtnQuestion.ButtonDisableImage = null;
            this.ibtnQuestion.ButtonImage = global::Meltetix.Properties.Resources.questionmark_32x32;
            this.ibtnQuestion.ButtonText = "";
            this.ibtnQuestion.Location = new System.Drawing.Point(361, 12);
            this.ibtnQuestion.Name = "ibtnQuestion";
            this.ibtnQuestion.Size = new System.Drawing.Size(37, 36);
            this.ibtnQuestion.TabIndex = 37;
            this.ibtnQuestion.ToolTip = "Pomoc";
            this.ibtnQuestion.ButtonClick += new System.EventHandler(this.ShowHelp);
            this.ibtnQuestion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDown);
            // 
            // pnlMainPanel
            // 
            this.pnlMainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMainPanel.BackColor = System.Drawing.Color.White;
            this.pnlMainPanel.Controls.Add(this.pnlPOS);
            this.pnlMainPanel.Controls.Add(this.pnlDevice);
            this.pnlMainPanel.Location = new System.Drawing.Point(12, 68);
            this.pnlMainPanel.Name = "pnlMainPanel";
            this.pnlMainPanel.Size = new System.Drawing.Size(609, 420);
            this.pnlMainPanel.TabIndex = 7;
            // 
            // pnlPOS
            // 
            this.pnlPOS.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPOS.BackColor = System.Drawing.Color.White;
            this.pnlPOS.Controls.Add(this.groupBox1);
            this.pnlPOS.Controls.Add(this.grpTCPIPServer);
            this.pnlPOS.Location = new System.Drawing.Point(20, 20);
            this.pnlPOS.Name = "pnlPOS";
            this.pnlPOS.Size = new System.Drawing.Size(569, 380);
            this.pnlPOS.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblServiceAdminWarning);
            this.groupBox1.Controls.Add(this.btnServiceRestart);
            this.groupBox1.Controls.Add(this.btnServiceStop);
            this.groupBox1.Controls.Add(this.btnServiceStart);
            this.groupBox1.Controls.Add(this.btnRefreshServiceState);
            this.groupBox1.Controls.Add(this.lblServiceState);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(3, 119);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(563, 136);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Služba servera";
            // 
            // grpTCPIPServer
            // 
            this.grpTCPIPServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpTCPIPServer.Controls.Add(this.btnTestServer);
            this.grpTCPIPServer.Controls.Add(this.txtPOSServerIP);
            this.grpTCPIPServer.Controls.Add(this.label5);
            this.grpTCPIPServer.Controls.Add(this.nudPOSPort);
            this.grpTCPIPServer.Controls.Add(this.label9);
            this.grpTCPIPServer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.grpTCPIPServer.Location = new System.Drawing.Point(3, 6);
            this.grpTCPIPServer.Name = "grpTCPIPServer";
            this.grpTCPIPServer.Size = new System.Drawing.Size(563, 107);
            this.grpTCPIPServer.TabIndex = 2;
            this.grpTCPIPServer.TabStop = false;
            this.grpTCPIPServer.Text = "TCP/IP Server";
            // 
            // pnlDevice
            // 
            this.pnlDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDevice.BackColor = System.Drawing.Color.White;
            this.pnlDevice.ContextMenuStrip = this.cmnuDevice;
            this.pnlDevice.Controls.Add(this.tabDevices);
            this.pnlDevice.Controls.Add(this.groupBox3);
            this.pnlDevice.Location = new System.Drawing.Point(20, 20);
            this.pnlDevice.Name = "pnlDevice";
            this.pnlDevice.Size = new System.Drawing.Size(569, 380);
            this.pnlDevice.TabIndex = 7;
            // 
            // tabDevices
            // 
            this.tabDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabDevices.ContextMenuStrip = this.cmnuDevice;
            this.tabDevices.Location = new System.Drawing.Point(3, 6);
            this.tabDevices.Name = "tabDevices";
            this.tabDevices.SelectedIndex = 0;
            this.tabDevices.Size = new System.Drawing.Size(563, 371);
            this.tabDevices.TabIndex = 3;
            this.tabDevices.SelectedIndexChanged += new System.EventHandler(this.tabDevices_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox3.Location = new System.Drawing.Point(3, 6);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(4, 4, 6, 6);
            this.groupBox3.Size = new System.Drawing.Size(563, 371);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Zariadenie";
            // 
            // ibtnContextMenuShow
            // 
            this.ibtnContextMenuShow.AutoSize = true;
            this.ibtnContextMenuShow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.ibtnContextMenuShow.ButtonDisableImage = null;
            this.ibtnContextMenuShow.ButtonImage = global::Meltetix.Properties.Resources.bullet_arrow_down;
            this.ibtnContextMenuShow.ButtonText = "";
            this.ibtnContextMenuShow.ContextMenuStrip = this.cmnuDevice;
            this.ibtnContextMenuShow.Location = new System.Drawing.Point(237, 12);
            this.ibtnContextMenuShow.Name = "ibtnContextMenuShow";
            this.ibtnContextMenuShow.Size = new System.Drawing.Size(37, 36);
            this.ibtnContextMenuShow.TabIndex = 38;
            this.ibtnContextMenuShow.ToolTip = "Zobraziť rozšírenú ponuku nástrojov";
            this.ibtnContextMenuShow.ButtonClick += new System.EventHandler(this.ibtnContextMenuShow_ButtonClick);
            // 
            // frmConfig2
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(145)))), ((int)(((byte)(207)))));
            this.ClientSize = new System.Drawing.Size(625, 508);
            this.Controls.Add(this.lblNotAdminRights);
            this.Controls.Add(this.ibtnQuestion);
            this.Controls.Add(this.ibtnClose);
            this.Controls.Add(this.ibtnSave);
            this.Controls.Add(this.lblConfigTitle);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.ibtnShowPOSManager);
            this.Controls.Add(this.ibtnShowDevice);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.pnlMainPanel);
            this.Controls.Add(this.ibtnContextMenuShow);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(641, 548);
            this.Name = "frmConfig2";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Nastavenia";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConfig2_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmConfig2_FormClosed);
            this.Load += new System.EventHandler(this.frmConfig_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmConfig2_KeyDownForm);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmConfig2_KeyPress);
            this.cmnuDevice.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudPOSPort)).EndInit();
            this.pnlMainPanel.ResumeLayout(false);
            this.pnlPOS.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpTCPIPServer.ResumeLayout(false);
            this.grpTCPIPServer.PerformLayout();
            this.pnlDevice.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private Label lblNotAdminRights;
        private GroupBox groupBox1;
        private Label lblServiceState;
        private Label label1;
        private Button btnServiceRestart;
        private Button btnServiceStop;
        private Button btnServiceStart;
        private Button btnRefreshServiceState;
        private Button btnTestServer;
        private Label lblServiceAdminWarning;
        private Panel pnlDevice;
        private ContextMenuStrip cmnuDevice;
        private ToolStripMenuItem mnuAddDevice;
        private ToolStripMenuItem mnuDeleteDevice;
        private TabControl tabDevices;
        private GroupBox groupBox3;
        private ImageButton ibtnContextMenuShow;
        private ImageButton ibtnShowPOSManager;
        private ImageButton ibtnShowDevice;
        private ImageButton ibtnSave;
        private ImageButton ibtnClose;
        private ImageButton ibtnQuestion;
    }
}
