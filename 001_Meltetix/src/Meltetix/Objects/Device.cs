/*
 * Holds one device's settings as plain properties: its type as a name string, serial-link and
 * TCP/IP settings, and a serial number; Clone copies the whole object.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltetix.Objects
{
    /// <summary>
    /// Zariadenie úlohy: typ (názov z DeviceType), sériová linka, Barc server a očakávané sériové
    /// číslo databanky (prázdne = nekontroluje sa).
    /// </summary>
    [ComVisible(false)]
    public class Device : ICloneable
    {
        /// <summary>
        /// Starts as the name of DeviceType.None, so a new device has a type name before any is
        /// set.
        /// </summary>
        private string type = Meltetix.Classes.DeviceType.None.ToString();
        private RS232 rs232;
        private TCPIP tcpip;
        private string serialNumber = "";

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public RS232 RS232
        {
            get { return rs232; }
            set { rs232 = value; }
        }

        public TCPIP TCPIP
        {
            get { return tcpip; }
            set { tcpip = value; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public object Clone()
        {
            // MemberwiseClone alone would leave RS232 and TCPIP shared with the source, so its
            // result goes through ObjectCreator.CreateDeepClone.
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }
    }
}
