/*
 * Sends trace output by email. Every Write, WriteLine, TraceData, TraceEvent, TraceTransfer and
 * Fail override funnels into a chain of private SendMail overloads ending in the two-argument one,
 * which builds and sends one message per call. Event-style calls build a subject from the event
 * type plus the first piece of text or data, add the event id, render extra data objects through a
 * TextWriterTraceListener and append the TraceEventCache details. Settings come from the
 * constructor string or the four public properties, which sending reads through their backing
 * fields. Exceptions raised while composing or sending a message are swallowed.
 */
using System;
using System.Diagnostics;
using System.Net.Mail;
using System.Windows.Forms;
using System.Reflection;

namespace Ixneren.Tools.Diagnostics
{
    /// <summary>
    /// EmailTraceListener slúži na posielanie chybových výpisov emailom.
    /// </summary>
    public class EmailTraceListener : TraceListener
    {
        private const char EmailSeparator = ';';

        private string _FromAddress;
        private string _ToAddress;
        private string _SubjectPrefix;
        /// <summary>
        /// Stays MailPriority.Normal, the enum's zero value, when neither the initialize string nor
        /// the property sets a priority.
        /// </summary>
        private MailPriority _MailPriority;
        /// <summary>
        /// Inicializuje novú inštanciu triedy <see cref="Ixneren.Tools.Diagnostics.EmailTraceListener"/>.
        /// </summary>
        /// <param name="initialize">Nastavenia v tvare Vlastnosť='hodnota', napr. FromAddress, ToAddress, SubjectPrefix.
        /// </param>
        public EmailTraceListener(string initialize)
        {
            // GetProperties returns every public instance property, inherited TraceListener ones
            // included. Each property whose name occurs in the string, found by plain substring
            // search on its first occurrence, takes the text between the next two single quotes.
            // Example: in FromAddress='x' MailPriority='high', s and e land on the quotes around x
            // and x is assigned; 'high' is then parsed case-insensitively into MailPriority.High.
            PropertyInfo[] piList = this.GetType().GetProperties();

            foreach (PropertyInfo pi in piList)
            {
                int p = initialize.IndexOf(pi.Name);
                if (p < 0) continue;
                int s = initialize.IndexOf('\'', p);
                int e = initialize.IndexOf('\'', s + 1);
                string val = initialize.Substring(s + 1, (e - s - 1));
                // Only enum-typed properties are converted; every other matched property receives
                // the raw string, so it must accept a string value.
                object value = pi.PropertyType.IsEnum ? Enum.Parse(pi.PropertyType, val, true) : val;
                pi.SetValue(this, value, null);
            }
        }
        public string FromAddress
        {
            get { return _FromAddress; }
            set { _FromAddress = value; }
        }
        public string ToAddress
        {
            get { return _ToAddress; }
            set { _ToAddress = value; }
        }
        public string SubjectPrefix
        {
            get { return _SubjectPrefix; }
            set { _SubjectPrefix = value; }
        }
        public MailPriority MailPriority
        {
            get { return _MailPriority; }
            set { _MailPriority = value; }
        }

        #region TraceListener Members

        /// <summary>
        /// Plain text is used as both subject and body, so only the subject copy is shortened by
        /// the 255-character rule in SendMail.
        /// </summary>
        public override void Write(string message)
        {
            SendMail(message, message);
        }

        /// <summary>
        /// An object argument binds to the (string, string, object) overload, which is a closer
        /// match than the params one, so the body is just the object's rendered text under a fixed
        /// subject.
        /// </summary>
        public override void Write(object o)
        {
            SendMail("", "Výpis chyby", o);
        }

        public override void Write(object o, string category)
        {
            SendMail("", "Výpis chyby kategórie:" + category, o);
        }

        /// <summary>
        /// Two strings bind straight to the final two-argument SendMail, so no object rendering or
        /// TraceInfo block is added.
        /// </summary>
        public override void Write(string message, string category)
        {
            SendMail(message, "Výpis chyby kategórie:" + category);
        }

        public override void WriteLine(string message)
        {
            SendMail(message, message);
        }

        public override void WriteLine(object o)
        {
            SendMail("", "Výpis chyby", o);
        }

        public override void WriteLine(object o, string category)
        {
            SendMail("", "Výpis chyby kategórie:" + category, o);
        }

        public override void WriteLine(string message, string category)
        {
            SendMail(message, "Výpis chyby kategórie:" + category);
        }

        /// <summary>
        /// The single data object goes in as obj with a null array, so it supplies the subject and
        /// body text and no extra data is rendered.
        /// </summary>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            SendMail(eventCache, source, eventType, data, id, null);
        }

        /// <summary>
        /// The array becomes the params data: its first element starts the subject and body, and
        /// then every element, the first included, is rendered again and joined with ', '.
        /// </summary>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            SendMail(eventCache, source, eventType, null, id, data);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            SendMail(eventCache, source, eventType, "Udalosť: " + eventType.ToString(), id, null);
        }

        /// <summary>
        /// When args are present the message is formatted, and the args are also passed on, so each
        /// one is rendered again below the text.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            SendMail(eventCache, source, eventType, args == null ? format : String.Format(format, args), id, args);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            SendMail(eventCache, source, eventType, message, id, null);
        }

        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            // The related activity Guid is the single extra data item, so it is rendered into the
            // body while the subject reads 'Transfer ' plus the message.
            SendMail(eventCache, source, TraceEventType.Transfer, message, id, relatedActivityId);
        }

        /// <summary>
        /// A fresh TraceEventCache fills the TraceInfo block, the type is reported as Error and the
        /// id as 0.
        /// </summary>
        public override void Fail(string message)
        {
            SendMail(new TraceEventCache(), "", TraceEventType.Error, message, 0, null);
        }

        public override void Fail(string message, string detailMessage)
        {
            SendMail(new TraceEventCache(), "", TraceEventType.Error, message, 0, detailMessage);
        }
        #endregion

        #region Výpis
        /// <summary>
        /// Subject and body come from the event type plus obj, or from the first data item when obj
        /// is null. Example: TraceEvent Error, id 5, message 'Disk full' gives subject 'Error Disk
        /// full' and body 'Disk full', a newline, 'Id = 5' and a blank line, before the data and
        /// TraceInfo parts are appended.
        /// </summary>
        private void SendMail(TraceEventCache eventCache, string source, TraceEventType eventType, object obj, int id, params object[] o)
        {
            string msg = "";
            string subject = eventType.ToString() + " ";
            if (obj != null)
            {
                // A throwing ToString is ignored, leaving whatever text was built before it.
                try
                {
                    subject += obj.ToString();
                    msg = obj.ToString();
                }
                catch (Exception) { }
            }
            else if (o != null && o.Length != 0)
            {                
                subject += o[0];
                msg += o[0];
            }
            msg += "\nId = " + id;
            msg += "\n\n";

            SendMail(msg, eventCache, subject, o);
        }
        private void SendMail(string msg, string subject, params object[] o)
        {
            SendMail(msg, null, subject, o);
        }
        private void SendMail(string msg, TraceEventCache eventCache, string subject, params object[] o)
        {
            // Each data item is rendered with GetAllObjectProperties and joined with ', '; a null
            // array adds nothing.
            string s = "";
            if (o != null)
                foreach (object oi in o)
                {
                    if (s != "") s += ", ";
                    s += GetAllObjectProperties(oi);
                }

            string etStr = "";
            // Every line reads from eventCache, so with a null cache only the header line
            // survives: the first property access throws and is swallowed, and any later failure
            // likewise keeps just the lines built so far.
            try
            {
                {
                    etStr += "\n\n\n-------------- TraceInfo ------------------";
                    etStr += "\nTraceCallstack: " + eventCache.Callstack;
                    etStr += "\nTraceDateTime: " + eventCache.DateTime;
                    etStr += "\nServerDateTime: " + DateTime.Now;
                    etStr += "\nTraceProcesId: " + eventCache.ProcessId;
                    etStr += "\nTraceThreadId: " + eventCache.ThreadId;
                    etStr += "\nTraceTimestamp: " + eventCache.Timestamp;


                    etStr += "\nTraceLogicalOperationStack: ";
                    foreach (object o1 in eventCache.LogicalOperationStack)
                    {
                        // Null entries on the logical operation stack are skipped.
                        if (o1 == null) { }
                        else
                            etStr += "\n\tItem: " + o1.ToString();
                    }
                }
            }
            catch (Exception) { }
            SendMail(msg + s + etStr, subject);
        }
        private void SendMail(string msg, string subject, object o)
        {
            string s = GetAllObjectProperties(o);
            SendMail(msg + s, subject);
        }
        /// <summary>
        /// Last step of every path, with one MailMessage and one SmtpClient per call; the
        /// parameterless SmtpClient constructor takes host, port and credentials from the
        /// application's mail settings configuration.
        /// </summary>
        private void SendMail(string msg, string subject)
        {
            try
            {
                MailMessage mmsg = new MailMessage();
                mmsg.Priority = this._MailPriority;
                mmsg.From = new MailAddress(this._FromAddress);
                // Recipients are added by turning ';' into ',', which MailAddressCollection.Add
                // accepts as a list separator.
                mmsg.To.Add(this._ToAddress.Replace(EmailSeparator, ','));
                // Every body ends with the send time, down to microseconds, and the product
                // version; the version read has its own try so a failure there still lets the mail
                // go out.
                msg += "\n\nČas: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.ffffff");
                try
                {
                    msg += "\n\nVerzia: " + Application.ProductVersion;
                }
                catch (Exception) { }
                mmsg.Body = msg;

                // A non-empty prefix is followed by one space. Line breaks and tabs are removed so
                // the subject is a single line, and anything over 255 characters is cut to 250
                // plus '...', so a 300-character subject ends up 253 long.
                string ss = this._SubjectPrefix + (this._SubjectPrefix != "" ? " " : "") + subject;
                if (ss == null) ss = "Unknown error";
                ss = ss.Replace("\n", "").Replace("\r", "").Replace("\t", "");
                if (ss.Length > 255)
                {
                    ss = ss.Substring(0, 250) + "...";
                }
                mmsg.Subject = ss;
                // Client and message are both disposed after the send, and any exception from
                // building or sending is swallowed by the outer catch.
                using (SmtpClient mc = new SmtpClient())
                using (mmsg)
                    mc.Send(mmsg);
                this.Flush();
            }
            catch (Exception)
            {
            }
        }
        private string GetAllObjectProperties(object o)
        {
            return GetAllObjectProperties(o, 0);
        }
        /// <summary>
        /// A throwaway TextWriterTraceListener writes into a StringBuilder, so the text is whatever
        /// that listener's Write(object) produces. On failure the returned text describes the error
        /// in Slovak and includes the object's ToString, or a null note.
        /// </summary>
        private string GetAllObjectProperties(object o, int i)
        {
            try
            {
                TextWriterTraceListener listener = new TextWriterTraceListener();


                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                listener.Writer = new System.IO.StringWriter(sb);
                listener.Write(o);

                string result = sb.ToString();
                return result;
            }
            catch (System.Exception ex)
            {
                string o2str = "Objekt je null.";
                if (o != null) o2str = o.ToString();
                return "Chyba (" + ex.Message + ") v module EmailTraceListener pri vyčítaní nasledovnej chyby: " + o2str;
            }
        }
        #endregion
    }
}
