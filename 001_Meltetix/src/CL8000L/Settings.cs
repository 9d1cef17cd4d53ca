using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Ixneren.Tools.ComponentModel.Design;

namespace CL8000L //Cipherlab
{
    [ComVisible(false)] /* needed */
    internal class Settings : ExpandableObject
    {
        RS232 con;

        /// <summary>
        /// Nastavenie pripojenia cez RS232
        /// </summary>
        public RS232 Connection
        {
            get { return con; }
            set { con = value; }
        }

        List<UserProfil> userProfiles = new List<UserProfil>();

        public List<UserProfil> UserProfiles
        {
            get { return userProfiles; }
            set { userProfiles = value; }
        }



    }


    /// <summary>
    /// Nastavenie pripojenia cez RS232
    ///</summary>
    [ComVisible(false)] /* needed */
    internal class RS232 : ExpandableObject
    {
        int port;

        /// <summary>
        /// Port na ktorom je zariadenie pripojené 
        /// </summary>
        [XmlAttribute]
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Fixed at 115200 with no setter, so XML can save it but deserialization cannot change it.
        /// </summary>
        int speed = 115200;

        /// <summary>
        /// Rýchlosť prenosu v Baud-ech 
        /// </summary>
        [ReadOnly(true)]
        [XmlAttribute]
        public int Speed
        {
            get { return speed; }
        }
    }
}
