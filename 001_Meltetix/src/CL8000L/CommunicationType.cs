using System.Runtime.InteropServices;

namespace CL8000L
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Definuje typy komunikačních kanálů podporovaných zařízením 8000L
    /// </summary>
    [ComVisible(false)]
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
