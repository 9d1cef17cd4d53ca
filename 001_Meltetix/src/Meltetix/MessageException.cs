using System;
using System.Diagnostics;

namespace Meltetix
{
    /// <summary>
    /// Chyba so správou pre užívateľa; nesie typ správy a či sa má zobraziť.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MessageException : Exception
    {
        public MessageException(string message) : this(message, TraceEventType.Error, true)
        {
        }

        public MessageException(string message, TraceEventType type, bool show) : base(message)
        {
            Type = type;
            Show = show;
        }

        public TraceEventType Type { get; }
        public bool Show { get; }
    }
}
