using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltetix.Database;
using Meltetix.Forms;
using Meltetix.Objects;

namespace Meltetix.Classes
{
    /// <summary>
    /// Nastavenie zariadenia na požiadanie (úloha DeviceSetup)
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Config
    {
        /// <summary>
        /// Otvorí konfiguračné okno na zariadení z požiadavky; po potvrdení vloží zvolené zariadenie
        /// do odpovede, pri zrušení sa nastavenie do odpovede nedáva.
        /// </summary>
        public static void ConfigBarc(DataOut ret)
        {
            var config = new ConfigServer();
            if (ret.Setup != null && ret.Setup.Device != null) config.Devices = new List<Device>() { ret.Setup.Device };

            using (var frm = new frmConfig2(false, config))
            {
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    ret.Setup = null;
                    return;
                }
            }
            if (ret.Setup == null) ret.Setup = new Setup();
            ret.Setup.Device = config.Devices.FirstOrDefault();
        }
    }
}
