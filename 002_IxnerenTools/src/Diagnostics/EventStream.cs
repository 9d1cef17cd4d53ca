/*
 * Writes entries to the Windows event log and manages event sources. WriteEvent resolves the
 * requested source through ControlSourceExist, which checks two static caches (sources known to
 * exist and sources whose creation failed), then queries the log, then tries to create the source,
 * and finally falls back to DefaultSource. ExistSource, CreateSource and DeleteSource keep both
 * caches in step with what the log reports. The caches, DefaultSource and the last stored
 * exception are static, so every instance shares them. Errors pass through ThrowEx, which traces
 * them with Trace.TraceError, stores them and rethrows when asked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace Ixneren.Tools.Diagnostics
{
    /// <summary>
    /// Trieda slúžiaca pre písanie do EventViewera
    /// </summary>
    public class EventStream
    {
        #region Premenné
        /// <summary>
        /// Static, so setting DefSource on any instance changes the fallback source for all
        /// instances.
        /// </summary>
        private static string defaultSource = "WSH";
        /// <summary>
        /// Null or empty means raw data is encoded with Encoding.Default; otherwise the name is
        /// passed to Encoding.GetEncoding.
        /// </summary>
        private string encodingName = null;

        private bool useDefaultSourceIfSourceNotExist = true;
        private bool tryToCreateNotExistSources = true;
        private string defaultLogName = "Application";

        /// <summary>
        /// Sources whose creation failed; consulted before the log is queried, so a failed source
        /// isn't retried on every write.
        /// </summary>
        private static List<string> notCreatedSources = new List<string>();
        /// <summary>
        /// Sources confirmed to exist; a hit here skips the EventLog.SourceExists query.
        /// </summary>
        private static List<string> existSources = new List<string>();
        #endregion

        #region Konštruktor
        public EventStream()
        {
        }
        #endregion

        #region Properties
        public string EncodingName
        {
            get { return encodingName; }
            set { encodingName = value; }
        }
        public static string DefaultSource
        {
            get { return defaultSource; }
            set { defaultSource = value; }
        }
        public string DefSource
        {
            get { return DefaultSource; }
            set { DefaultSource = value; }
        }
        #region RePublish
        public bool UseDefaultSourceIfSourceNotExist
        {
            get { return useDefaultSourceIfSourceNotExist; }
            set { useDefaultSourceIfSourceNotExist = value; }
        }

        public bool TryToCreateNotExistSources
        {
            get { return tryToCreateNotExistSources; }
            set { tryToCreateNotExistSources = value; }
        }

        public string DefaultLogName
        {
            get { return defaultLogName; }
            set { defaultLogName = value; }
        }

        /// <summary>
        /// The getter recreates the list if it was set to null, so readers get a list even after a
        /// null assignment.
        /// </summary>
        public static List<string> NotCreatedSources
        {
            get
            {
                if (notCreatedSources == null) notCreatedSources = new List<string>();
                return EventStream.notCreatedSources;
            }
            set { EventStream.notCreatedSources = value; }
        }
        public static List<string> ListNotCreatedSources
        {
            get { return NotCreatedSources; }
            set { NotCreatedSources = value; }
        }
        public static List<string> ExistSources
        {
            get
            {
                if (existSources == null) existSources = new List<string>();
                return EventStream.existSources;
            }
            set { EventStream.existSources = value; }
        }
        public List<string> ListExistSources
        {
            get { return ExistSources; }
            set { ExistSources = value; }
        }
        #endregion

        /// <summary>
        /// When true, a failed WriteEvent rethrows the original exception after tracing it; when
        /// false, the error is only traced and stored in EmbeddedException.
        /// </summary>
        public bool ThrowExIfNotWrite
        { get; set; } = true;
        #endregion

        /// <summary>
        /// Clears the list exist sources.
        /// </summary>
        public void ClearListExistSources()
        {
            // Replaces the shared list rather than clearing it, so a list reference fetched
            // earlier keeps its old items.
            ExistSources = new List<string>();
        }
        /// <summary>
        /// Clears the list not exist sources.
        /// </summary>
        public void ClearListNotExistSources()
        {
            NotCreatedSources = new List<string>();
        }

        #region WriteEvent
        /// <summary>
        /// Zapíše do EventViewera informáciu
        /// </summary>
        /// <param name="source">Zdroj. Pokiaľ neexistuje, skúsi ho vytvoriť, ak sa nepodarí, použije DefaultSource.</param>
        /// <param name="message">Správa. Ak null sa nastaví na "".Detailné info z tohto eventu o chybe.</param>
        /// <param name="type">Typ udalosti.</param>
        /// <param name="eventId">Id udalosti. Nezávisla od inych parametrov slúži na jej ľahšie vyhľadanie.</param>
        /// <param name="categoryId">Identifikácia zaradenia. Môže sa nastaviť ľubovolne.</param>
        /// <param name="rawData"> Surové dáta. Ak null nastaví to na "".</param>
        public void WriteEvent(string source, string message, EventLogEntryType type, int eventId, int categoryId, string rawData = null)
        {
            try
            {
                // Called with throwEx true, so an unusable source with no fallback throws here and
                // lands in the catch below.
                source = ControlSourceExist(source, true);

                if (string.IsNullOrEmpty(rawData)) rawData = "";
                if (string.IsNullOrEmpty(message)) message = "";
                // categoryId is narrowed to short; in the default unchecked context, 40000 wraps
                // to -25536.
                EventLog.WriteEntry(source, message, type, eventId, (short)categoryId, string.IsNullOrEmpty(EncodingName) ? Encoding.Default.GetBytes(rawData) : Encoding.GetEncoding(EncodingName).GetBytes(rawData));
            }
            catch (Exception ex)
            { ThrowEx(ex, ThrowExIfNotWrite); }
        }

        /// <summary>
        /// Resolution order: an empty name passes through; a cached existing source is returned; a
        /// cached failed source yields DefaultSource, null, or an exception when no default is
        /// allowed and throwEx is true; then the log is queried, creation in DefaultLogName is
        /// tried, and DefaultSource, an exception or null follow. Example: an unknown 'MyApp'
        /// without creation rights fails CreateSource, enters NotCreatedSources and 'WSH' is
        /// returned; the next call finds it in that cache and returns 'WSH' without touching the
        /// log.
        /// </summary>
        private string ControlSourceExist(string source, bool throwEx)
        {
            if (string.IsNullOrEmpty(source)) return source;
            foreach (string s in EventStream.ExistSources) if (s == source) return source;
            foreach (string s in EventStream.NotCreatedSources) if (s == source) if (!UseDefaultSourceIfSourceNotExist & throwEx) throw new Exception(string.Format("Zdroj {0} neexistuje a nemôže byť vytvorený, pretože nemáte požadované práva.", source)); else return UseDefaultSourceIfSourceNotExist ? DefaultSource : null;
            if (ExistSource(source)) return source;
            if (TryToCreateNotExistSources && CreateSource(source, DefaultLogName, false)) return source;
            if (UseDefaultSourceIfSourceNotExist) return DefaultSource;
            if (throwEx) throw new Exception(string.Format("Zdroj {0} neexistuje a nemôže byť vytvorený, pretože nemáte požadované práva.", source));
            return null;
        }
        #endregion
        #region ExistSource
        /// <summary>
        /// Keeps ExistSources in step with the log. A positive check adds the source once, so a
        /// single Remove forgets it. A query error, such as missing rights, counts as not
        /// existing and is only traced.
        /// </summary>
        public bool ExistSource(string source)
        {
            try
            {
                bool exists = EventLog.SourceExists(source);
                if (exists && !EventStream.ExistSources.Contains(source)) EventStream.ExistSources.Add(source);
                else if (!exists) EventStream.ExistSources.Remove(source);
                return exists;
            }
            catch (Exception ex)
            {
                ThrowEx(ex, false);
                EventStream.ExistSources.Remove(source);
                return false;
            }
        }
        #endregion
        #region CreateSource
        /// <summary>
        /// Metóda pre vytvorenie Source pre EventLog.
        /// </summary>
        /// <param name="source">Názov sourca.</param>
        /// <param name="logName">Názov Logu Pokiaľ null alebo "" použije default.</param>
        /// <param name="controlExist">Pokiaľ true, overí, či source už existuje, a ak áno, nový zdroj nevytvára.</param>
        /// <returns></returns>
        public bool CreateSource(string source, string logName, bool controlExist)
        {
            // An empty name is reported as not created without touching either cache.
            if (string.IsNullOrEmpty(source)) return false;
            try
            {
                // With controlExist false the caller has already checked, as ControlSourceExist
                // does through ExistSource; CreateEventSource throws for a source that already
                // exists, and the catch records it as not created.
                if (controlExist)
                    if (ExistSource(source)) return true;
                if (string.IsNullOrEmpty(logName)) logName = DefaultLogName;
                EventLog.CreateEventSource(source, logName);
                EventStream.ExistSources.Add(source);
                EventStream.NotCreatedSources.Remove(source);
                return true;
            }
            catch (Exception ex)
            {
                // Failure is traced but not rethrown, and the source moves to the not-created
                // cache so ControlSourceExist stops retrying it.
                ThrowEx(ex, false);
                EventStream.ExistSources.Remove(source);
                EventStream.NotCreatedSources.Add(source);
                return false;
            }
        }
        #endregion
        #region DeleteSource
        /// <summary>
        /// An absent or empty source counts as deleted, so false means only that deletion itself
        /// threw. Both caches forget the source in either outcome, so the next check queries the
        /// log again.
        /// </summary>
        public bool DeleteSource(string source)
        {
            if (string.IsNullOrEmpty(source)) return true;
            try
            {
                if (!ExistSource(source)) return true;
                EventLog.DeleteEventSource(source);
                EventStream.ExistSources.Remove(source);
                EventStream.NotCreatedSources.Remove(source);
                return true;
            }
            catch (Exception ex)
            {
                ThrowEx(ex, false);
                EventStream.ExistSources.Remove(source);
                EventStream.NotCreatedSources.Remove(source);
                return false;
            }
        }
        #endregion

        #region WritesEx and ThrowEx
        /// <summary>
        /// Short form that rethrows after tracing.
        /// </summary>
        internal static void ThrowEx(Exception ex)
        { ThrowEx(ex, true); }
        /// <summary>
        /// The exception is traced before it is stored as EmbeddedException and optionally
        /// rethrown with the stack trace of the original exception.
        /// </summary>
        internal static void ThrowEx(Exception ex, bool throwEx)
        {
            // A failure while tracing is swallowed so it cannot hide the exception being reported.
            try
            { WriteEx(ex); }
            catch (Exception) { }
            // Static field, so EmbeddedException on any instance returns the last error recorded
            // by any instance.
            embeddedException = ex;
            if (throwEx) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(embeddedException).Throw();
        }
        private static void WriteEx(Exception ex)
        {
            // The timestamp format contains a newline, so the text reads timestamp, newline, this
            // assembly's version, newline, exception. TraceError hands it to each configured
            // listener as a format string with the exception as argument; an EmailTraceListener
            // receives it through TraceEvent, formats it into subject and body and renders the
            // exception again as data.
            Trace.TraceError(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.ffffff\n") + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n{0}", ex);
        }
        #endregion

        #region Exceptions
        /// <summary>
        /// Starts as an exception with an empty message rather than null.
        /// </summary>
        private static Exception embeddedException = new Exception("");
        /// <summary>
        /// Excluded from XML serialization of an EventStream.
        /// </summary>
        [XmlIgnore]
        public Exception EmbeddedException
        {
            // A stored null reads back as a new Exception instead.
            get
            {
                try
                { return embeddedException != null ? embeddedException : new Exception(); }
                catch (Exception ex)
                { ThrowEx(ex); }
                return null;
            }
            set
            {
                try
                { embeddedException = value; }
                catch (Exception ex)
                { ThrowEx(ex); }
            }
        }
        #endregion
    }
}
