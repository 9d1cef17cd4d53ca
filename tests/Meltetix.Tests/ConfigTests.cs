using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltetix.Database;
using Meltetix.Forms;
using Meltetix.Objects;
using Xunit;

namespace Meltetix.Tests
{
    public class ConfigTests
    {
        static Device NewDevice() => new Device { Type = "CipherLab8000LEV", RS232 = new RS232 { Port = "COM3", Speed = 19200 }, SerialNumber = "S1" };

        [Fact]
        public void ConfigServer_SavesAndLoads()
        {
            string file = Path.GetTempFileName(), old = ConfigServer.FileName;
            // GetTempFileName creates the file. Deleting it makes Load start from a missing file,
            // which yields the defaults checked next.
            File.Delete(file);
            // FileName is static and shared with other tests, so the finally block must restore
            // it.
            ConfigServer.FileName = file;
            try
            {
                var c = ConfigServer.Load();
                // Defaults are: not configured, localhost, port 21210, no devices.
                Assert.Equal(new object[] { false, "localhost", 21210, 0 }, new object[] { c.IsConfigured, c.POSServerIP, c.POSServerPort, c.Devices.Count });
                c.IsConfigured = true;
                c.POSServerPort = 21300;
                c.Devices.Add(NewDevice());
                c.Save();
                var l = ConfigServer.Load();
                Assert.True(l.IsConfigured);
                Assert.Equal(21300, l.POSServerPort);
                Assert.Equal(new object[] { "CipherLab8000LEV", "COM3", 19200, "S1" }, new object[] { l.Devices[0].Type, l.Devices[0].RS232.Port, l.Devices[0].RS232.Speed, l.Devices[0].SerialNumber });
            }
            finally { File.Delete(file); ConfigServer.FileName = old; }
        }

        [Fact]
        public void DeviceTab_GetConfigReturnsEditedCopy()
        {
            var d = NewDevice();
            var tab = new TabPage();
            var ctrl = new ctrlConfigDevice();
            ctrl.SetConfig(d, false);
            ctrl.TabPageContainer = tab;
            // The tab caption follows the display name of the device type, not the stored type
            // string.
            Assert.Equal("CipherLab 8000L ex.version", tab.Text);
            ctrl.Controls.Find("txtSerialNumber", true)[0].Text = "S2";
            // An RS232 device has no TCPIP section.
            Assert.Equal(new object[] { "S2", null }, new object[] { ctrl.GetConfig().SerialNumber, ctrl.GetConfig().TCPIP });
            ((ComboBox)ctrl.Controls.Find("cboType", true)[0]).SelectedItem = Classes.DeviceType.BarcServer;
            // After switching to BarcServer, the RS232 settings are kept and TCPIP is filled with
            // localhost:21210. The tab caption follows the new type.
            var r = ctrl.GetConfig();
            Assert.Equal(new object[] { "BarcServer", "COM3", 19200, "localhost", 21210 }, new object[] { r.Type, r.RS232.Port, r.RS232.Speed, r.TCPIP.IP, r.TCPIP.Port });
            Assert.Equal("Barc server", tab.Text);
            // The device passed to SetConfig stays untouched, so GetConfig must return a copy.
            Assert.Equal(new object[] { "S1", null }, new object[] { d.SerialNumber, d.TCPIP });
        }

        static DataOut RunDeviceSetup(Action<Form> close)
        {
            // A unique folder per run keeps parallel or leftover runs from sharing in.xml and
            // out.xml.
            var dir = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string inFile = Path.Combine(dir, "in.xml"), outFile = Path.Combine(dir, "out.xml");
            var req = new DataIn { Setup = new Setup { Device = NewDevice() }, Commands = new Commands() };
            req.Commands.Add(new Command(Command.CommandType.DeviceSetup));
            using (var w = new StreamWriter(inFile)) new XmlSerializer(typeof(DataIn)).Serialize(w, req);
            // two timers: Mono does not tick a timer again while its handler waits in a nested dialog
            var timers = new[] { new Timer { Interval = 300 }, new Timer { Interval = 300 } };
            // Both timers can see the same form. The set makes sure close runs only once per form.
            var done = new System.Collections.Generic.HashSet<Form>();
            foreach (var timer in timers)
            {
                timer.Tick += (s, e) =>
                {
                    // The last visible open form is taken as the dialog currently on top.
                    var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible);
                    if (f != null && done.Add(f)) close(f);
                };
                timer.Start();
            }
            try
            {
                // RunProcess blocks inside the modal dialogs, and only the timers above move it
                // on.
                Program.RunProcess(new[] { "/in:" + inFile, "/out:" + outFile });
                using (var r = new StreamReader(outFile)) return (DataOut)new XmlSerializer(typeof(DataOut)).Deserialize(r);
            }
            finally { foreach (var t in timers) t.Dispose(); Directory.Delete(dir, true); }
        }

        [Fact]
        public void DeviceSetup_AnswerCarriesChosenDevice()
        {
            var ret = RunDeviceSetup(f =>
            {
                if (!(f is frmConfig2)) return;
                f.Controls.Find("txtSerialNumber", true)[0].Text = "S9";
                // btnOk_Click is private and is invoked by reflection, standing in for a click on
                // OK.
                typeof(frmConfig2).GetMethod("btnOk_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });
            });
            Assert.Equal(new object[] { "CipherLab8000LEV", "COM3", "S9" }, new object[] { ret.Setup.Device.Type, ret.Setup.Device.RS232.Port, ret.Setup.Device.SerialNumber });
        }

        [Fact]
        public void DeviceSetup_CancelLeavesSetupOut()
        {
            // Cancel is given on frmConfig2 and Yes on any other dialog. After the cancel, the
            // answer must carry no Setup.
            var ret = RunDeviceSetup(f => f.DialogResult = f is frmConfig2 ? DialogResult.Cancel : DialogResult.Yes);
            Assert.Null(ret.Setup);
        }
    }
}
