using System;
using System.Runtime.InteropServices;

namespace CL8000L
{
    [ComVisible(false)]
    public class User
    {
        private string userId;
        private string userName;
        private string userPin;

        public User(string userId, string userName, string userPin)
        {
            this.userId = userId;
            UserName = userName;
            UserPin = userPin;
        }

        /// <summary>
        /// Create User with 1char ID, 16chars Name, 4chars Pin
        /// </summary>
        /// <param name="text">Concatenates: ID + Name + Pin</param>
        public User(string text)
        {
            Parse(text, this);
        }
        private User() { }

        /// <summary>
        /// ID Uzivatela 1 char
        /// </summary>
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        /// <summary>
        /// Meno Uzivatela 16 characters (right space filled).
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                // Names are padded or cut to exactly 16 chars, e.g. "Ann" becomes "Ann" plus 13
                // spaces. A null value throws.
                if (userName.Length <= 16) userName = userName.PadRight(16, ' ');
                if (UserName.Length > 16) UserName = UserName.Remove(16);
            }
        }

        /// <summary>
        /// Heslo Uzivatela 4 chars.
        /// </summary>
        public string UserPin
        {
            get { return userPin; }
            set
            {
                userPin = value;
                // PINs are padded or cut to exactly 4 chars, as GetString's layout needs.
                if (userPin.Length <= 4) userPin = userPin.PadRight(4, ' ');
                if (userPin.Length > 4) userPin = userPin.Remove(4);
            }
        }

        /// <summary>
        /// Convert ID, Name, Pin into a string
        /// </summary>
        public string GetString()
        {
            //<ID,1><USERNAME,16><PIN,4>
            return userId + UserName + UserPin;
        }
        public static User Parse(string user)
        {
            // An empty string or "0" means no user.
            if (user == "" || user.Trim() == "0") return null;
            User newUser = new User();
            Parse(user, newUser);
            return newUser;
        }

        public static void Parse(string user, User u)
        {
            // For an empty string or "0", the assignment only changes the local parameter, so the
            // target keeps its prior fields; User.Parse(string) returns null for it.
            if (user == "" || user.Trim() == "0")
            {
                u = null;
            }
            else
            {
                // Exactly 21 chars are required: ID at 0, name at 1 to 16, PIN at 17 to 20. Parsed
                // values are stored trimmed.
                if (user.Length != 21)
                    throw new ArgumentException("Paremeter na konverziu užívateľa nemá správnu dĺžku.\n Parameter: " + user);
                string id = user[0].ToString().Trim();
                string name = user.Substring(1, 16).Trim();
                string pin = user.Substring(17, 4).Trim();
                u.userId = id;
                u.userName = name;
                u.userPin = pin;
            }
        }
    }
}
