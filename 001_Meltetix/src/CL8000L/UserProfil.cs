/*
 * Holds a user profile's name, numeric ID and message time as a plain property bag, hidden from
 * COM and shaped for XML serialization.
 */
using Ixneren.Tools.ComponentModel.Design;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace CL8000L
{
    [ComVisible(false)]
    class UserProfil : ExpandableObject
    {
        string name;
        int profileID;
        int timeOfMsg;

        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute]
        public int ProfileID
        {
            get { return profileID; }
            set { profileID = value; }
        }

        /// <summary>
        /// Lacking XmlAttribute, XmlSerializer writes this as a child element rather than an
        /// attribute like Name and ProfileID.
        /// </summary>
        public int TimeOfMsg
        {
            get { return timeOfMsg; }
            set { timeOfMsg = value; }
        }
    }
}
