/*
 * Plain data holder for a user profile, derived from ExpandableObject, with a name and numeric ID
 * written to XML as attributes and a message timer value written as a child element by
 * XmlSerializer's default handling.
 */
namespace ALVEVIA
{
    using System.Runtime.InteropServices;
    using Ixneren.Tools.ComponentModel.Design;
    using Ixneren.Tools.Xml;
    using System.Xml.Serialization;
    //
    // Sumárny komentár pre UserProfil
    //
    [ComVisible(false)]
    internal class UserProfil : ExpandableObject
    {
        #region Constructors (1) 

        public UserProfil()
        {
        }

        #endregion Constructors 

        #region Public Properties (2) 

        //
        // Sumárny komentár pre Name
        //
        private string name;
        [XmlAttribute]
        public string Name { get => name; set => name = value; }

        //
        // Sumárny komentár pre ProfileID
        //
        private int profileID;
        [XmlAttribute]
        public int ProfileID { get => profileID; set => profileID = value; }

        //
        // Informácie o časovači pre profil
        //
        private int timeOfMsg;
        /// <summary>
        /// Has no XmlAttribute, so XmlSerializer writes it as an element, not an attribute.
        /// </summary>
        public int TimeOfMsg { get => timeOfMsg; set => timeOfMsg = value; }

        #endregion Public Properties 
    }
}
