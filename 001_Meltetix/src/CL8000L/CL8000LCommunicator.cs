using System;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;

namespace CL8000L
{
    /// <summary>
    /// Serial link to the terminal. One line per command, fields split by TAB; the terminal answers
    /// "OK" or "OK\t&lt;value&gt;", or "ERR\t&lt;text&gt;". The port opens with the first command.
    /// </summary>
    [ComVisible(false)]
    public class CL8000LCommunicator
    {
        private const int Timeout = 5000;
        private SerialPort port;

        public CL8000LCommunicator(int port, int baud)
        {
            this.port = new SerialPort("COM" + port, baud)
            { ReadTimeout = Timeout, WriteTimeout = Timeout, NewLine = "\n", Encoding = Encoding.UTF8 };
        }

        /// <summary>Desatinný oddeľovač programu (kultúra počítača)</summary>
        public static string BarcDecSepar
        {
            get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
        }

        /// <summary>Desatinný oddeľovač zariadenia</summary>
        public static string CL8000DecSepar
        {
            get { return "."; }
        }

        /// <summary>Sends a command and returns the answer line; a silent terminal ends in TimeoutException.</summary>
        private string Send(params string[] command)
        {
            if (!port.IsOpen)
                port.Open();
            port.WriteLine(string.Join("\t", command));
            return port.ReadLine().TrimEnd('\r');
        }

        private bool Ok(params string[] command)
        {
            return Send(command).StartsWith("OK");
        }

        /// <summary>The value of an OK answer (null when it has none); an ERR answer throws its text.</summary>
        private string Value(params string[] command)
        {
            string answer = Send(command);
            if (!answer.StartsWith("OK"))
                throw new Exception(answer.Substring(answer.IndexOf('\t') + 1));
            return answer.Length > 3 ? answer.Substring(3) : null;
        }

        public void PortClose()
        {
            if (port.IsOpen)
                port.Close();
        }

        public bool Login() { return Ok("LOGIN"); }

        public void Logout()
        {
            Value("LOGOUT");
            PortClose();
        }

        public void Restart()
        {
            Value("RESTART");
            PortClose();
        }

        public string GetID() { return Value("ID"); }

        public bool AddItem(Item item, bool update) { return Ok("ITEMADD", update ? "1" : "0", item.Send); }

        public Item GetItem(string code)
        {
            string item = Value("ITEM", code);
            return item == null ? null : Item.Parse(item);
        }

        public bool DeleteAllItems() { return Ok("ITEMSDEL"); }

        public int GetCountRecords() { return int.Parse(Value("RECCOUNT")); }

        public int GetCountSerialNo() { return int.Parse(Value("SNCOUNT")); }

        /// <param name="delete">the record leaves the terminal's queue once read</param>
        public Record GetRecord(bool delete) { return new Record(Value("REC", delete ? "1" : "0")); }

        public SerialNo GetSN() { return new SerialNo(Value("SN")); }

        public void DeleteRecord() { Value("RECDEL"); }

        public void DeleteSN() { Value("SNDEL"); }

        public void DeleteAllRecords() { Value("RECSDEL"); }

        public int GetCountUsers() { return int.Parse(Value("USERCOUNT")); }

        /// <param name="position">1-based position in the terminal's user table</param>
        public User GetUser(int position)
        {
            string user = Value("USER", position.ToString());
            return user == null ? null : User.Parse(user);
        }

        public bool AddUser(User user) { return Ok("USERADD", user.GetString()); }

        public bool DeleteAllUsers() { return Ok("USERSDEL"); }
    }
}
