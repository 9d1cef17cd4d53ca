using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Meltetix.Database
{
    /// <summary>
    /// Konfigurácia servera a zariadení uložená v XML súbore
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConfigServer
    {
        /// <summary>
        /// By default the file sits next to the assembly. Setting FileName before Load or Save
        /// redirects both.
        /// </summary>
        private static string fileName = Path.Combine(Path.GetDirectoryName(typeof(ConfigServer).Assembly.Location), "ConfigServer.xml");

        public static string FileName { get => fileName; set => fileName = value; }

        public bool IsConfigured { get; set; }
        public List<Objects.Device> Devices { get; set; } = new List<Objects.Device>();
        public string POSServerIP { get; set; } = "localhost";
        /// <summary>
        /// These defaults apply when Load finds no file.
        /// </summary>
        public int POSServerPort { get; set; } = 21210;

        public void Save()
        {
            var serializer = new XmlSerializer(typeof(ConfigServer));
            // The file is overwritten in UTF-8.
            using (var w = new StreamWriter(FileName, false, System.Text.Encoding.UTF8))
                serializer.Serialize(w, this);
        }

        /// <summary>
        /// Načíta konfiguráciu; ak súbor neexistuje, vráti predvolené nastavenia.
        /// </summary>
        public static ConfigServer Load()
        {
            if (!File.Exists(FileName)) return new ConfigServer();
            return (ConfigServer)Ixneren.Tools.Xml.Serialization.Serialization.Deserialize(FileName, typeof(ConfigServer));
        }
    }
}
