using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltetix.Classes;
using Meltetix.Objects;

namespace Meltetix.Forms
{
    /// <summary>
    /// Nastavenie jedného zariadenia (záložka konfiguračného okna)
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlConfigDevice : UserControl
    {
        private Device device;
        private TCPIP tcpip;
        private TabPage tabPageContainer;
        private readonly ComboBox cboType = new ComboBox { Name = "cboType", DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
        private readonly ComboBox cboPort = new ComboBox { Name = "cboPort" };
        private readonly ComboBox cboSpeed = new ComboBox { Name = "cboSpeed" };
        private readonly TextBox txtSerialNumber = new TextBox { Name = "txtSerialNumber" };
        private readonly GroupBox grpTCPIP = new GroupBox { Name = "grpTCPIP", Text = "Barc server (TCP/IP)" };
        private readonly PropertyGrid pgTCPIP = new PropertyGrid { Name = "pgTCPIP", Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };

        public ctrlConfigDevice()
        {
            // Rows are 28 px apart, and the labels sit 4 px lower than the editors. Four rows fit
            // into the 124 px height.
            var top = new Panel { Dock = DockStyle.Top, Height = 124 };
            string[] labels = { "Typ zariadenia", "COM port", "Rýchlosť (Bd)", "Výrobné číslo databanky" };
            Control[] edits = { cboType, cboPort, cboSpeed, txtSerialNumber };
            for (int i = 0; i < edits.Length; i++)
            {
                top.Controls.Add(new Label { Text = labels[i], Location = new Point(8, 14 + i * 28), AutoSize = true });
                edits[i].Location = new Point(170, 10 + i * 28);
                edits[i].Width = 200;
                top.Controls.Add(edits[i]);
            }
            // COM1 to COM9 are offered, but the default DropDown style still lets other names be
            // typed.
            cboPort.Items.AddRange(Enumerable.Range(1, 9).Select(x => (object)("COM" + x)).ToArray());
            cboSpeed.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            // The list shows the Description text, while the items stay DeviceType values, so
            // casting SelectedItem works.
            cboType.Format += (s, e) => e.Value = Describe((DeviceType)e.ListItem);
            cboType.SelectedIndexChanged += (s, e) => RefreshType();
            grpTCPIP.Dock = DockStyle.Fill;
            grpTCPIP.Controls.Add(pgTCPIP);
            this.Controls.Add(grpTCPIP);
            this.Controls.Add(top);
        }

        /// <summary>
        /// Záložka, na ktorej je zariadenie; jej text ukazuje typ zariadenia.
        /// </summary>
        public TabPage TabPageContainer
        {
            get => tabPageContainer;
            set { tabPageContainer = value; RefreshType(); }
        }

        /// <summary>
        /// Naplní ovládacie prvky kópiou zariadenia. V režime servera sa nedá zvoliť Barc server.
        /// </summary>
        public void SetConfig(Device device, bool serverMode)
        {
            // The control edits a clone, so the caller's device changes only through the value
            // returned by GetConfig.
            this.device = (Device)device.Clone();
            // A newly created TCPIP is attached to the device only when GetConfig saves the
            // BarcServer type.
            tcpip = this.device.TCPIP ?? new TCPIP();
            DeviceType type;
            // A missing or unknown type string is shown as None.
            if (!Enum.TryParse(this.device.Type, out type)) type = DeviceType.None;

            cboType.Items.Clear();
            foreach (DeviceType t in Enum.GetValues(typeof(DeviceType)))
            {
                // Types marked [Browsable(false)] are hidden, and in server mode BarcServer is
                // hidden. The current type is always listed so an existing setting stays
                // selectable.
                var browsable = typeof(DeviceType).GetField(t.ToString()).GetCustomAttributes(typeof(BrowsableAttribute), false).Cast<BrowsableAttribute>().All(a => a.Browsable);
                if (t == type || (browsable && !(serverMode && t == DeviceType.BarcServer))) cboType.Items.Add(t);
            }
            cboType.SelectedItem = type;
            cboPort.Text = this.device.RS232 != null ? this.device.RS232.Port : "COM1";
            // Without RS232 settings the speed defaults to 115200.
            cboSpeed.Text = (this.device.RS232 != null ? this.device.RS232.Speed : 115200).ToString();
            txtSerialNumber.Text = this.device.SerialNumber;
            pgTCPIP.SelectedObject = tcpip;
            RefreshType();
        }

        /// <summary>
        /// Vráti upravené zariadenie, alebo null, ak nastavenie nie je platné.
        /// </summary>
        public Device GetConfig()
        {
            var type = (DeviceType)cboType.SelectedItem;
            // For BarcServer only TCPIP is updated. Any earlier RS232 settings and serial number
            // are kept unchanged.
            if (type == DeviceType.BarcServer) device.TCPIP = tcpip;
            else
            {
                int speed;
                // The speed must be a positive integer. For example "abc" or "0" shows a warning
                // and returns null.
                if (!int.TryParse(cboSpeed.Text, out speed) || speed <= 0)
                {
                    GlobalMeltetix.ShowMessage(string.Format("Rýchlosť zariadenia '{0}' nie je platné číslo.", cboSpeed.Text), TraceEventType.Warning);
                    return null;
                }
                if (device.RS232 == null) device.RS232 = new RS232();
                device.RS232.Port = cboPort.Text;
                device.RS232.Speed = speed;
                device.SerialNumber = txtSerialNumber.Text;
            }
            device.Type = type.ToString();
            // A clone is returned so that further edits in the control do not change the returned
            // object.
            return (Device)device.Clone();
        }

        private void RefreshType()
        {
            // SelectedItem is null when TabPageContainer is set before SetConfig has filled the
            // list.
            if (cboType.SelectedItem == null) return;
            var type = (DeviceType)cboType.SelectedItem;
            grpTCPIP.Visible = type == DeviceType.BarcServer;
            cboPort.Enabled = cboSpeed.Enabled = txtSerialNumber.Enabled = type != DeviceType.BarcServer;
            if (tabPageContainer != null) tabPageContainer.Text = Describe(type);
        }

        private static string Describe(DeviceType type)
        {
            var d = typeof(DeviceType).GetField(type.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().FirstOrDefault();
            return d != null ? d.Description : type.ToString();
        }
    }
}
