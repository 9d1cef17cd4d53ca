using System.Runtime.InteropServices;

namespace ALVEVIA
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Definuje typy komunikačních kanálů podporovaných zařízením 8000LEV
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum CommunicationType
    {
        /// <summary>
        /// Výchozí hodnota
        /// </summary>
        None,

        /// <summary>
        /// Komunikace přes sériový port
        /// </summary>
        SerialPort,

        /// <summary>
        /// Komunikace přes infrakanál
        /// </summary>
        SerialIR
    }
}
