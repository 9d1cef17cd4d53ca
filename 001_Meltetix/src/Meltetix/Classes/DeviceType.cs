using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Meltetix.Classes
{
    /// <summary>
    /// Values are fixed explicitly so stored or transmitted numbers keep meaning; CipherLab8000L is
    /// hidden from property grids by Browsable(false) but still accepted.
    /// </summary>
    [ComVisible(false)]
    public enum DeviceType
    {
        // Výchozí hodnota (nevyplněno)
        [Browsable(true), Description("Nezvolené")]
        None = 0,

        // -- CipherLab

        // Typ CipherLab 8000L
        [Browsable(false), Description("CipherLab 8000L")]
        CipherLab8000L = 1,

        // Typ CipherLab 8000L rozšířený
        [Browsable(true), Description("CipherLab 8000L ex.version")]
        CipherLab8000LEV = 2,

        // -- Speciální určení

        // Jedná se o BARC server, který slouží ke komunikaci pomocí webových služeb.
        [Browsable(true), Description("Barc server")]
        BarcServer = 3
    }
}
