/*
 * Hosts the settings window that edits a ConfigServer: the server address and port, a tab per
 * device, and start, stop and restart of the Windows service named "MeltetixServer". The
 * constructor stores the mode and config, and the Load event runs LoadForm, which picks the first
 * panel, fits the window to the screen, fills the controls from Config and reads the service
 * state. Saving copies the controls back into the same Config object and hands it to the caller
 * through Tag and DialogResult.OK. In server mode it also writes the config and restarts the
 * service. The server and device panels overlap, and ShowPanel brings one to the front and records
 * it for the help lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using Ixneren.Tools;
using System.ServiceProcess;
using Meltetix.Database;
using Meltetix.Objects;
using Meltetix.Classes;
using Ixneren.Tools.Xml;
using Meltetix.Classes.ServerServices;

namespace Meltetix.Forms
{
    /// <summary>
    /// Okno s nastaveniami servera a zariadení

    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class frmConfig2 : MeltetixForm
    {
        #region class definition

        /// <summary>
        /// Konfiguračné nastavenia

        /// </summary>
        private ConfigServer config;
        /// <summary>
        /// Musí byť spustené ako konfiguračný server?

        /// </summary>
        private bool configServerMode = false;
        /// <summary>
        /// Táto premenná určuje, ktorý panel sa zobrazí pri otvorení okna

        /// </summary>
        private PanelType firstPanelDisplay = PanelType.Server;
        /// <summary>
        /// Uložené nastavenia zobrazeného panelu

        /// </summary>
        private PanelType showedPanel;
        /// <summary>
        /// Existence služby v systéme

        /// </summary>
        private bool? existService = null;

        #region constructors

        /// <summary>
        /// Vytvorí konfiguračné okno.

        /// </summary>
        public frmConfig2(bool serverMode, ConfigServer config)
        {
            // The taskbar button is shown only when the window runs in server mode.
            this.ShowInTaskbar = serverMode;
            this.ConfigServerMode = serverMode;
            // Config is kept by reference, so SaveSettings changes the caller's object in place
            // rather than a copy.
            this.Config = config;
            InitializeComponent();
            // Must follow InitializeComponent, because pnlMainPanel and the form's blue BackColor
            // are both created there.
            pnlMainPanel.InitializeBorder(this.BackColor);
        }

        #endregion
        #region deklaracia

        public ConfigServer Config { get => config; set => config = value; }
        public bool ConfigServerMode { get => configServerMode; set => configServerMode = value; }
        /// <summary>
        /// Read by LoadForm when the window opens. Outside server mode LoadForm replaces it with
        /// Device, so a value set by the caller only matters in server mode.
        /// </summary>
        public PanelType FirstPanelDisplay { get => firstPanelDisplay; set => firstPanelDisplay = value; }

        #endregion

        #endregion

        #region overrides
        /// <summary>
        /// Runs once from the Load event. Panel choice and button state come first, then window
        /// size, then data, and the service state is read last. The service state is read even
        /// outside server mode, where the server panel cannot be reached.
        /// </summary>
        private void LoadForm()
        {
            if (this.ConfigServerMode)
            {
                // A non-administrator in server mode can open the window but cannot save. The red
                // warning label tells them why.
                this.ibtnSave.Enabled = GlobalMeltetix.IsUserAdministrator;
                if (!GlobalMeltetix.IsUserAdministrator)
                {
                    this.lblNotAdminRights.Visible = true;
                }
            }
            if (!this.ConfigServerMode)
            {
                // Without server mode only the device panel is reachable, because its toolbar
                // button is the only panel switch left visible.
                this.FirstPanelDisplay = PanelType.Device;
                this.ibtnShowPOSManager.Visible = false;
            }

            // LoadStyles currently does nothing observable, so the panel choice is the only
            // visible effect before resizing.
            this.ShowPanel(this.FirstPanelDisplay);
            this.LoadStyles();

            // nastavia sa dimenzie okna
            if (Screen.PrimaryScreen.Bounds.Height < this.Height)
                if (this.MinimumSize.Height > Screen.PrimaryScreen.WorkingArea.Height)
                    this.Height = this.MinimumSize.Height;
                else
                    this.Height = Screen.PrimaryScreen.WorkingArea.Height;
            // Each dimension shrinks to the working area only when it exceeds the full screen
            // bounds, and never below MinimumSize. For example, a height of 800 on a screen 768
            // tall with a 728 working area becomes 728. On a screen 500 tall with a 460 working
            // area, MinimumSize 548 is larger, so the height becomes 548.
            if (Screen.PrimaryScreen.Bounds.Width < this.Width)
                if (this.MinimumSize.Width > Screen.PrimaryScreen.WorkingArea.Width)
                    this.Width = this.MinimumSize.Width;
                else
                    this.Width = Screen.PrimaryScreen.WorkingArea.Width;

            // nastavia sa údaje
            this.LoadSettings();

            this.RefreshServiceState();
        }

        /// <summary>
        /// Zatvorenie formulára

        /// </summary>
        private void CloseForm()
        {
            this.Close();
        }

        /// <summary>
        /// Zrušenie editácie, zatvorenie okna

        /// </summary>
        private void Cancel()
        {
            // Setting Cancel before closing is what makes frmConfig2_FormClosing ask the user to
            // confirm.
            DialogResult = DialogResult.Cancel;
            CloseForm();
        }

        /// <summary>
        /// Kontrola údajov

        /// </summary>
        private bool CheckSettings()
        {
            return true;
        }

        /// <summary>
        /// Uloženie nastavení

        /// </summary>
        private void SaveSettings()
        {
            // Every exception in the save path is reported by HandleException. CloseForm is then
            // skipped, so the window stays open with the user's edits.
            try
            {
                if (!CheckSettings()) return;

                // priprav konfiguračné nastavenia
                Config.IsConfigured = true;

                // No format check is made on the host text. CheckSettings always returns true, so
                // any string, including an empty one, is stored.
                this.Config.POSServerIP = this.txtPOSServerIP.Text;
                this.Config.POSServerPort = (int)this.nudPOSPort.Value;

                // The device list is rebuilt from scratch in tab order. A tab contributes one
                // device for each ctrlConfigDevice it holds, and other controls are ignored.
                this.Config.Devices = new List<Objects.Device>();
                foreach (TabPage page in this.tabDevices.TabPages)
                {
                    foreach (Control control in page.Controls)
                    {
                        var d = control as ctrlConfigDevice;
                        if (d == null) continue;

                        var config = d.GetConfig();
                        // A control that returns null ends the save at once. Nothing is written to
                        // disk, no result is set, and the form stays open.
                        if (config == null) return;
                        this.Config.Devices.Add(config);
                    }
                }


                // Tag carries the edited Config back to the code that opened the window, alongside
                // DialogResult.OK.
                Tag = Config;

                if (this.ConfigServerMode)
                {
                    Config.Save();
                    // The restart goes through the restart button's handler, with its own progress
                    // display and error reporting. If the restart fails there, the save still
                    // continues to OK and closes the window.
                    this.btnServiceRestart_Click(this, EventArgs.Empty);
                }

                // ukonči formulár s kladnou odpoveďou
                DialogResult = DialogResult.OK;
                // DialogResult is OK here, so frmConfig2_FormClosing does not ask for
                // confirmation.
                CloseForm();
            }
            catch (Exception ex)
            {
                GlobalMeltetix.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Natiahnutie údajov do editačného okna

        /// </summary>
        private void LoadSettings()
        {
            this.LoadIcon();
            this.lblVersion.Text = String.Format("v.{0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

			this.txtPOSServerIP.Text = Config.POSServerIP;
			// NumericUpDown rejects values outside its Minimum and Maximum. A stored port outside
			// 0–65535 makes this assignment throw during Load.
			this.nudPOSPort.Value = Config.POSServerPort;

            var devices = this.Config.Devices;
            // A null or empty list is replaced by one default Device, so the device panel always
            // opens with at least one tab.
            if (devices == null || devices.Count < 1) devices = new List<Objects.Device>() { new Objects.Device() };
            foreach (var d in devices)
            {
                this.AddDevice(d);
            }
        }
        #endregion

        #region external events
        /// <summary>
        /// Stlačenie tlačidla "Zrušiť"

        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Stlačenie tlačidla "Ok"

        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Stlačenie tlačidla na nastavenie pokladní

        /// </summary>
        private void btnConfigCash_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Načítanie formulára

        /// </summary>
        private void frmConfig_Load(object sender, EventArgs e)
        {
            // The whole load sequence runs here, after InitializeComponent has created all
            // controls.
            LoadForm();
        }

        private void cboDeviceTypes_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void btnShowLeave(object sender, EventArgs e)
        {
            (sender as Button).Font = new Font((sender as Button).Font, FontStyle.Regular);
        }

        private void btnShowEnter(object sender, EventArgs e)
        {
            (sender as Button).Font = new Font((sender as Button).Font, FontStyle.Underline);
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Name == "Device")
                pnlDevice.BringToFront();
            else if (e.Node.Name == "Server")
            {
                pnlPOS.BringToFront();
            }
        }
        #endregion

        /// <summary>
        /// One handler serves both toolbar panel buttons. It chooses the panel by comparing the
        /// sender to each button, and ignores any other sender.
        /// </summary>
        private void btnShowPanel(object sender, EventArgs e)
        {
            if (sender == this.ibtnShowDevice)
            {
                this.ShowPanel(PanelType.Device);
            }
            else if (sender == this.ibtnShowPOSManager)
            {
                this.ShowPanel(PanelType.Server);
            }
        }

        #region INTERFACES
        #region user defined enumerators

        /// <summary>
        /// Typ panelu ovládania

        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public enum PanelType
        {
            /// <summary>
            /// Žiaden panel

            /// </summary>
            None = 0,
            /// <summary>
            /// Panel Zariadenie
            /// </summary>
            Device = 1,
            /// <summary>
            /// Panel POS server
            /// </summary>
            Server = 2
        }
        #endregion
        public PanelType ShowedPanel
        {
            get
            {
                return showedPanel;
            }
            set
            {
                showedPanel = value;
            }
        }

        /// <summary>
        /// Zobrazenie panelu podľa typu

        /// </summary>
        /// <param name="type">Typ panelu</param>
        public void ShowPanel(PanelType type)
        {
            // None falls back to Server. As a result, every call ends with one of the two panels
            // in front.
            if (type == PanelType.None) type = PanelType.Server;

            switch (type)
            {
                case PanelType.Device:
                    // pnlDevice and pnlPOS share the same location and size inside pnlMainPanel,
                    // so bringing one to the front hides the other.
                    this.pnlDevice.BringToFront();
                    this.lblConfigTitle.Text = "Nastavenie databanky";
                    this.ShowedPanel = type;
                    break;
                case PanelType.Server:
                    this.pnlPOS.BringToFront();
                    this.lblConfigTitle.Text = "Všeobecné servera";
                    this.ShowedPanel = type;
                    break;
                default:
                    break;
            }
        }

        private void frmConfig2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The question appears only when the result is Cancel and the user is either an
            // administrator or outside server mode. A non-administrator in server mode, whose save
            // button is disabled, closes without being asked.
            if ((GlobalMeltetix.IsUserAdministrator || !this.ConfigServerMode) && DialogResult == DialogResult.Cancel)
                if (!GlobalMeltetix.ShowQuestion("Naozaj si prajete zatvoriť konfiguráciu bez uloženia?"))
                {
                    // Cancelling the close keeps the window open with its edits. DialogResult
                    // stays Cancel, so the next close asks again.
                    e.Cancel = true;
                    return;
                }
        }

        /// <summary>
        /// Zobraz pomocné prvky

        /// </summary>
        /// <param name="sender">Objekt, ktorý vyvolal túto akciu</param>
        /// <param name="e">Argumenty</param>
        private void ShowHelp(object sender, EventArgs e)
        {
            string helpFileName = "settings-global";
            // Only the device panel has its own help page. Server and any other value use the
            // general one.
            if (this.ShowedPanel == PanelType.Device)
            {
                helpFileName = "settings-device";
            }

            GlobalMeltetix.NavigateHelp(helpFileName);
        }

        #endregion

        private void frmConfig2_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void frmConfig2_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        private void frmConfig2_KeyDownForm(object sender, KeyEventArgs e)
        {
            // KeyPreview is enabled in the designer, so F1 reaches this handler even while a child
            // control has focus.
            if (e.KeyCode == Keys.F1) this.ShowHelp(this, e);
        }

        #region Save and load styles
        private void SaveStyles()
        {
            try
            {
                if (this.WindowState == FormWindowState.Normal)
                {
                }
            }
            catch (Exception ex)
            {
                GlobalMeltetix.HandleException(ex, false);
            }
        }

        private void LoadStyles()
        {
            try
            {
            }
            catch (Exception ex)
            {
                GlobalMeltetix.HandleException(ex, false, "Grafické nastavenia sa nepodarilo načítať.");
            }
        }
        #endregion

        private void frmConfig2_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.SaveStyles();
        }

        private void tabDevices_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void mnuAddDevice_Click(object sender, EventArgs e)
        {
            // A null device makes AddDevice create a default Device. The panel is then switched so
            // the new tab is in view.
            this.AddDevice(null);
            this.ShowPanel(PanelType.Device);
        }

        private void mnuDeleteDevice_Click(object sender, EventArgs e)
        {
            this.ShowPanel(PanelType.Device);
            // SelectedTab is null when no tabs remain, which leads to the information message
            // instead of a removal.
            this.RemoveDevice(this.tabDevices.SelectedTab);
        }

        private void RemoveDevice(TabPage tab)
        {

            if (tab == null)
            {
                GlobalMeltetix.ShowMessage("Nie je zvolené žiadne zariadenie.", TraceEventType.Information);
                return;
            }

            // The tab is removed only after the user confirms. Its device leaves Config only at
            // the next save, which rebuilds the list from the remaining tabs.
            if (!GlobalMeltetix.ShowQuestion(string.Format("Naozaj si prajete odstrániť zariadenie '{0}'?", tab.Text))) return;
            this.tabDevices.TabPages.Remove(tab);
        }

        /// <summary>
        /// Public so callers can add tabs. Every tab gets the same title, so tabs are told apart
        /// only by their content.
        /// </summary>
        public void AddDevice(Objects.Device device)
        {

            var tabName = "Databanka";
            var tab = new TabPage(tabName);
            var dev = new ctrlConfigDevice();
            if (device == null)
                device = new Objects.Device();
            // The server-mode flag is passed on, so the device control can behave differently in
            // the two modes.
            dev.SetConfig(device, this.ConfigServerMode);
            dev.Dock = DockStyle.Fill;
            dev.BackColor = Color.White; 
            // The control is given its own TabPage, which ties the control to the page that holds
            // it.
            dev.TabPageContainer = tab;
            tab.Controls.Add(dev);
            this.tabDevices.TabPages.Add(tab);
        }

        private void ibtnContextMenuShow_ButtonClick(object sender, EventArgs e)
        {
            // Cursor.Position is in screen coordinates, which is what ContextMenuStrip.Show(Point)
            // expects. The menu opens at the mouse pointer.
            this.cmnuDevice.Show(Cursor.Position);
            this.ShowPanel(PanelType.Device);
        }

        #region serve service
        private void btnTestServer_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts a server and stops it at once. Success is reported only when both calls
                // return without an exception, and any failure is shown through HandleException.
                Server.RunServer(false);
                Server.CurrentServer.StopServer();
                GlobalMeltetix.ShowMessage("Test prebehol úspešne.", TraceEventType.Information);
            }
            catch (Exception ex)
            {
                GlobalMeltetix.HandleException(ex, true);
            }
        }

        #endregion

        private void btnRefreshServiceState_Click(object sender, EventArgs e)
        {
            this.RefreshServiceState();
        }

        private void RefreshServiceState()
        {
            var serviceName = "MeltetixServer";

            try
            {
                // The three control buttons are enabled only when the service is installed and the
                // user is an administrator. The warning label tracks admin rights alone.
                this.btnServiceStart.Enabled = this.btnServiceStop.Enabled = this.btnServiceRestart.Enabled = this.ExistService && GlobalMeltetix.IsUserAdministrator;
                this.lblServiceAdminWarning.Visible = !GlobalMeltetix.IsUserAdministrator;
                // A missing service leaves the buttons disabled, sets the label, and skips
                // ServiceController, whose Status would otherwise throw.
                if (!this.ExistService)
                {
                    this.lblServiceState.Text = "Služba nie je nainštalovaná";
                    return;
                }

                // A controller is created on each refresh, so the state shown is always freshly
                // read from the system, and it is disposed after the switch.
                using (var existingService = new ServiceController(serviceName))
                switch (existingService.Status)
                {
                    case ServiceControllerStatus.ContinuePending:
                        this.lblServiceState.Text = "Spúšťa sa";
                        break;
                    case ServiceControllerStatus.PausePending:
                        this.lblServiceState.Text = "Pozastavuje sa";
                        break;
                    case ServiceControllerStatus.Paused:
                        this.lblServiceState.Text = "Pozastavený";
                        break;
                    case ServiceControllerStatus.Running:
                        this.lblServiceState.Text = "Spustený";
                        break;
                    case ServiceControllerStatus.StartPending:
                        this.lblServiceState.Text = "Štartuje sa";
                        break;
                    case ServiceControllerStatus.StopPending:
                        this.lblServiceState.Text = "Zastavuje sa";
                        break;
                    case ServiceControllerStatus.Stopped:
                        this.lblServiceState.Text = "Zastavený";
                        break;
                    default:
                        this.lblServiceState.Text = "Neznámy";
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalMeltetix.HandleException(ex, false);
                // When the status cannot be read, the label shows an unknown state that points to
                // the EventLog, and the exception is logged through HandleException.
                this.lblServiceState.Text = "Neznámy (bližšie info v EventLogu)";
            }
        }

        private void btnServiceStart_Click(object sender, EventArgs e)
        {
            var serviceName = "MeltetixServer";
            try
            {
                try
                {
                    var existingService = new ServiceController(serviceName);
                    // Start is called only when the service is not already Running.
                    if (existingService.Status != ServiceControllerStatus.Running)
                    {
                        Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StartProgress(true, true);
                        Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressSet(100, "Spúšťa sa služba...");
                        existingService.Start();
                        // The wait is capped at 40 seconds. If it runs out, WaitForStatus throws,
                        // and the inner catch reports the failure.
                        existingService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 40));
                    }
                }
                catch (Exception ex)
                {
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StopProgress();
                    GlobalMeltetix.HandleException(ex, true, "Službu sa nepodarilo spustiť. Pre bližšie informácie pozrite EventLog počítača.");
                }

            }
            finally
            {
                // The finally block always refreshes the label and buttons and closes the progress
                // display, whether the start succeeded or failed.
                this.RefreshServiceState();
                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StopProgress();
            }

        }

        private void btnServiceStop_Click(object sender, EventArgs e)
        {
            var serviceName = "MeltetixServer";
            try
            {
                try
                {
                    var existingService = new ServiceController(serviceName);
                    // Stop is called only when the service is not already Stopped. It then waits
                    // up to 40 seconds for the Stopped state.
                    if (existingService.Status != ServiceControllerStatus.Stopped)
                    {
                        Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StartProgress(true, true);
                        Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressSet(100, "Zastavuje sa služba...");
                        existingService.Stop();
                        existingService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 40));
                    }
                }
                catch (Exception ex)
                {
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StopProgress();
                    GlobalMeltetix.HandleException(ex, true, "Službu sa nepodarilo zastaviť. Pre bližšie informácie pozrite EventLog počítača.");
                }
            }
            finally
            {
                // As in the start handler, the state label and buttons are refreshed and the
                // progress display is closed on every path.
                this.RefreshServiceState();
                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StopProgress();
            }
        }

        private void btnServiceRestart_Click(object sender, EventArgs e)
        {
            var serviceName = "MeltetixServer";
            try
            {
                try
                {
                    var existingService = new ServiceController(serviceName);
                    // Progress opens before the status check, so it is shown even when the service
                    // is already stopped and only the start step runs.
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StartProgress(true, true);
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressSet(100, "Reštartuje sa služba...");
                    if (existingService.Status != ServiceControllerStatus.Stopped)
                    {
                        Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressText = "Zastavuje sa služba...";
                        existingService.Stop();
                        existingService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 40));
                    }
                    // This check reads the status after the stop wait. A service that was running
                    // is started again here, and one that was stopped skips straight to this step.
                    if (existingService.Status != ServiceControllerStatus.Running)
                    {
                        // The progress bar moves to the halfway mark between the stop and start
                        // phases.
                        Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressValue = 50;
                        Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressText = "Spúšťa sa služba...";
                        existingService.Start();
                        existingService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 40));
                    }
                }
                catch (Exception ex)
                {
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StopProgress();
                    GlobalMeltetix.HandleException(ex, true, "Službu sa nepodarilo reštartovať. Pre bližšie informácie pozrite EventLog počítača.");
                }
            }
            finally
            {
                this.RefreshServiceState();
                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StopProgress();
            }
        }

        private bool ExistService
        {
            get
            {
                // Only a positive result is cached. While the service is missing, each read scans
                // the system again, so a service installed while the window is open is found on
                // the next refresh.
                if (!this.existService.HasValue || !this.existService.Value)
                {
                    var services = ServiceController.GetServices();
                    this.existService = services.Any(x => x.ServiceName == "MeltetixServer");
                    // GetServices returns one controller for each installed service. All of them
                    // are disposed once the name check is done.
                    foreach (var service in services) service.Dispose();
                }
                return this.existService.Value;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.

        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // The container holds the tooltip and the device context menu, which the
                    // designer created with this.components.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
