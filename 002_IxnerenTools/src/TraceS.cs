/*
 * Extends TraceSource so that each tracing call returns true on success and does not let a
 * listener's exception escape. Instead, it records the exception in ThrowedException, optionally
 * writes a note through EventStream, and then either returns false or rethrows it wrapped,
 * depending on ThrowException. A static shared instance, reached through Trace, is used by the
 * static CheckEventLogSettings. That method finds a named Windows event log, checks or changes its
 * maximum size and overflow action, and reports the outcome through EventStream, Trace, an
 * exception or its returned string. The flags and the last exception belong to each instance, so
 * callers sharing the static instance share them too.
 */
using Ixneren.Tools.Diagnostics;
using System;
using System.Diagnostics;

namespace Ixneren.Tools
{
    public class TraceS : TraceSource
    {
        /// <summary>
        /// Created with the source name MySource. The setter lets callers swap in another instance,
        /// and CheckEventLogSettings writes through whichever one is current.
        /// </summary>
        private static TraceS trace = new TraceS();

        /// <summary>
        /// Cleared at the start of every wrapped call and set by HandleException, so it describes
        /// only the most recent call on this instance.
        /// </summary>
        private Exception throwedException = null;
        /// <summary>
        /// When true, HandleException throws a new Exception with the original as its inner
        /// exception instead of returning false.
        /// </summary>
        private bool throwException = false;
        /// <summary>
        /// When true, HandleException writes a failure note through EventStream before deciding
        /// whether to throw.
        /// </summary>
        private bool writeThrowedExceptionToEventLog = false;

        public TraceS() : base("MySource") { }
        public TraceS(string name) : base(name) { }

        public static TraceS Trace
        {
            get { return trace; }
            set { trace = value; }
        }

        public bool ThrowException
        {
            get { return throwException; }
            set { throwException = value; }
        }

        public bool WriteThrowedExceptionToEventLog
        {
            get
            {
                return writeThrowedExceptionToEventLog;
            }
            set
            {
                writeThrowedExceptionToEventLog = value;
            }
        }

        public Exception ThrowedException
        {
            get { return throwedException; }
            set { throwedException = value; }
        }

        /// <summary>
        /// Appends the span's total milliseconds to the text, so "Load" with a span of 1.5 seconds
        /// is traced as "Load Trvanie: 1500 (ms).". The three-argument call binds to the message
        /// overload rather than the format one, so braces in the text are not treated as
        /// placeholders.
        /// </summary>
        public bool TraceTimeSpan(TraceEventType eventType, string text, TimeSpan span)
        {
            bool res = false;
            res = TraceEvent(eventType, 0, text + " Trvanie: " + span.TotalMilliseconds + " (ms).");
            return res;
        }

        /// <summary>
        /// Binds to the params TraceData overload in its expanded form, so listeners receive two
        /// data items: the text and a null.
        /// </summary>
        public bool TraceWarning(string text)
        {
            return TraceData(TraceEventType.Warning, 0, text, null);
        }

        /// <summary>
        /// The string is formatted before TraceData's try block, so a FormatException from a
        /// mismatched format reaches the caller whatever ThrowException says. The single formatted
        /// string goes to the one-object TraceData overload.
        /// </summary>
        public bool TraceWarning(string format, params object[] args)
        {
            return TraceData(TraceEventType.Warning, 0, String.Format(format, args));
        }

        public bool TraceError(string text)
        {
            return TraceData(TraceEventType.Error, 0, text, null);
        }

        public bool TraceError(string format, params object[] args)
        {
            return TraceData(TraceEventType.Error, 0, String.Format(format, args));
        }

        /// <summary>
        /// Each public trace method below follows the same pattern: clear ThrowedException, call
        /// the hidden base method, return true, and on any exception return whatever
        /// HandleException gives back. Because they are new rather than override, these run only
        /// when called through a TraceS reference.
        /// </summary>
        public new bool TraceData(TraceEventType eventType, int id, object data)
        {
            ThrowedException = null;
            try
            {
                base.TraceData(eventType, id, data);
                return true;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        public new bool TraceData(TraceEventType eventType, int id, params object[] data)
        {
            ThrowedException = null;
            try
            {
                base.TraceData(eventType, id, data);
                return true;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        public new bool TraceEvent(TraceEventType eventType, int id, string format, params object[] data)
        {
            ThrowedException = null;
            try
            {
                base.TraceEvent(eventType, id, format, data);
                return true;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        public new bool TraceEvent(TraceEventType eventType, int id)
        {
            ThrowedException = null;
            try
            {
                base.TraceEvent(eventType, id);
                return true;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        public new bool TraceEvent(TraceEventType eventType, int id, string message)
        {
            ThrowedException = null;
            try
            {
                base.TraceEvent(eventType, id, message);
                return true;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        public new bool TraceInformation(string message)
        {
            ThrowedException = null;
            try
            {
                base.TraceInformation(message);
                return true;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        public new bool TraceInformation(string format, params object[] args)
        {
            ThrowedException = null;
            try
            {
                base.TraceInformation(format, args);
                return true;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        public new bool TraceTransfer(int id, string message, Guid relatedActivityId)
        {
            ThrowedException = null;
            try
            {
                base.TraceTransfer(id, message, relatedActivityId);
                return true;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }


        /// <summary>
        /// Records the exception first, so it is available even if this method throws. The
        /// event-log write passes a null source and any failure in it is swallowed, so reporting
        /// the problem never replaces the original exception. After that, either a wrapping
        /// Exception with the same message is thrown or false is returned.
        /// </summary>
        private bool HandleException(Exception ex)
        {
            ThrowedException = ex;
            try
            {
                if(WriteThrowedExceptionToEventLog)
                    new EventStream().WriteEvent(null, "Nepodarilo sa zapísať udalosť. Dôvod: " + ex.Message, EventLogEntryType.Error, 0, 0);
            }
            catch (Exception) { }
            if(ThrowException) 
                throw new Exception(ex.Message, ex);
            return false;
        }

        /// <summary>
        /// Returns a fresh instance with all flags off on each call. It neither caches nor replaces
        /// the static Trace instance.
        /// </summary>
        public static TraceS GetTrace(string traceSource)
        {
            return new TraceS(traceSource);
        }

        /// <summary>
        /// Marks the failures that CheckEventLogSettings raises itself, which lets its catch blocks
        /// tell them apart from other exceptions. It is thrown only when throwEx is true.
        /// </summary>
        [Serializable]
        public class EventLogControlOverflowException : Exception
        {
            public EventLogControlOverflowException() { }
            public EventLogControlOverflowException(string message) : base(message) { }
            public EventLogControlOverflowException(string message, Exception inner) : base(message, inner) { }
            protected EventLogControlOverflowException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }

        /// <summary>
        /// Uses the default EventStream source, a minimum of 2000KB, the 5120KB recommended size
        /// and the Application log.
        /// </summary>
        public static string CheckEventLogSettings(bool throwEx, bool tryChangeIfDoesNot, bool writeInfoThroughTrace, bool writeInfoThroughEventStream)
        {
            return CheckEventLogSettings(throwEx, tryChangeIfDoesNot, null, writeInfoThroughTrace, writeInfoThroughEventStream, 2000, null, "Application");
        }

        /// <summary>
        /// Same as the full overload, with the Application log.
        /// </summary>
        public static string CheckEventLogSettings(bool throwEx, bool tryChangeIfDoesNot, string sourceForInfo,
            bool writeInfoThroughTrace, bool writeInfoThroughEventStream, 
            int? minSizeKB, int? recommendedSizeKB)
        {
            return CheckEventLogSettings(throwEx, tryChangeIfDoesNot, sourceForInfo,
            writeInfoThroughTrace, writeInfoThroughEventStream,
            minSizeKB, recommendedSizeKB, "Application");
        }

        /// <summary>
        /// Finds the first event log whose Log name equals eventLogName, then checks its size and
        /// then its overflow action. An empty return means no problem was found or the overflow
        /// policy was changed; any other string is a message that was also sent through the enabled
        /// channels. With throwEx true, every reported error ends in an
        /// EventLogControlOverflowException instead of a return, except the size-change warning,
        /// which is only reported.
        /// </summary>
        public static string CheckEventLogSettings(bool throwEx, bool tryChangeIfDoesNot, string sourceForInfo, 
            bool writeInfoThroughTrace, bool writeInfoThroughEventStream, 
            int? minSizeKB, int? recommendedSizeKB, string eventLogName)
        {
            // A null recommended size becomes 5120KB. minSizeKB has no default here, and a null
            // value skips the size comparison.
            if (!recommendedSizeKB.HasValue) recommendedSizeKB = 5120; // 5 MB

            //creating the results string
            string res = "";

            try
            {
                if (String.IsNullOrEmpty(sourceForInfo))
                    sourceForInfo = EventStream.DefaultSource;

                //getting all the available event logs loaded
                var allEventNames = EventLog.GetEventLogs(); // all available        

                foreach (var currEventName in allEventNames)
                {
                    // The string comparison is ordinal and case-sensitive, so a name that differs
                    // only in case counts as not found.
                    if (currEventName.Log != eventLogName) continue;

                    string invalidSettingMsg = String.Format("EventLog (Zobrazovač udalostí) '{0}' nie je nastavený správne. " + 
                        "Odporúčame Vám, aby ste ho nastavili tak, aby bol prepisovaný podľa potreby (prípadne pre Windows Vista a 7 nastaviť, aby bol zálohovaný, keď sa zaplní), a aby maximálna veľkosť logu bola minimálne {1}KB (v EventLog-u pravým tlačidlom na '{0}' - vyberte 'Vlastnosti' a zmente dané nastavenia).",
                        eventLogName, recommendedSizeKB);
                    // Captures the log's state before any change, so later messages show the
                    // settings as they were found.
                    string defaultSettingMsg = String.Format(" (Loaded state = {0}, Minimum retention days = {1}, Log size = {2}KB)",
                        currEventName.OverflowAction.ToString(), currEventName.MinimumRetentionDays, currEventName.MaximumKilobytes);

                    //check maximum size of log
                    try
                    {
                        // In change mode the size is set to the recommended value regardless of
                        // the current size. A read-only check reports a log smaller than minSizeKB.
                        if (tryChangeIfDoesNot)
                            currEventName.MaximumKilobytes = recommendedSizeKB.Value;
                        else
                        {
                            // Example: with minSizeKB 2000 and a log of 1024KB, the check fails.
                            // The error is reported and returned without looking at the overflow
                            // action.
                            if (minSizeKB.HasValue && currEventName.MaximumKilobytes < minSizeKB.Value)
                            {
                                res = invalidSettingMsg;
                                if (writeInfoThroughEventStream)
                                    new EventStream().WriteEvent(sourceForInfo, res + defaultSettingMsg,
                                        EventLogEntryType.Error, 0, 0);
                                if (writeInfoThroughTrace)
                                    Trace.TraceData(TraceEventType.Error, 0, res + defaultSettingMsg);
                                if (throwEx)
                                    throw new EventLogControlOverflowException(res);
                                return res;
                            }
                        }
                    }
                    catch (Exception ex) when (!(ex is EventLogControlOverflowException))
                    {
                        // Reached for any failure in the size step other than this method's own
                        // exception, which the when filter passes on to the outer catch. Such a
                        // failure, for example while setting MaximumKilobytes, is reported as a
                        // warning and the overflow check still runs.
                        res = String.Format("EventLog (Zobrazovač udalostí) '{0}' - nepodarilo sa správne nastaviť maximálnu veľkosť logu na {1}KB. Odporúčame Vám nastaviť maximálnu veľkosť logu ručne.", eventLogName, recommendedSizeKB);
                        if (writeInfoThroughEventStream)
                            new EventStream().WriteEvent(sourceForInfo, res + defaultSettingMsg,
                                EventLogEntryType.Warning, 0, 0, ex.Message + " in " + ex.StackTrace.ToString());
                        if (writeInfoThroughTrace)
                            Trace.TraceData(TraceEventType.Warning, 0, res + defaultSettingMsg, ex);
                    }

                    //check overflow action
                    if (currEventName.OverflowAction != OverflowAction.OverwriteAsNeeded)
                    {
                        // In check mode, any other overflow action is an error that ends the
                        // method.
                        if (!tryChangeIfDoesNot)
                        {
                            res = invalidSettingMsg;
                            if (writeInfoThroughEventStream)
                                new EventStream().WriteEvent(sourceForInfo, res + defaultSettingMsg,
                                    EventLogEntryType.Error, 0, 0);
                            if (writeInfoThroughTrace)
                               Trace.TraceData(TraceEventType.Error, 0, res + defaultSettingMsg);
                            if (throwEx)
                                throw new EventLogControlOverflowException(res);
                            return res;
                        }
                        else
                        {
                            try
                            {
                                // Sets overwrite-as-needed with a retention argument of 1. The
                                // state is read again afterwards so that res2 shows the result.
                                currEventName.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 1);
                                string res2 = String.Format(" (Changed state = {0}, Minimum retention days = {1}, Log size = {2}KB)",
                                    currEventName.OverflowAction.ToString(), currEventName.MinimumRetentionDays, currEventName.MaximumKilobytes);
                                res = String.Format("Automatická zmena nastavenia EventLog-u: Zdroj '{0}' bol prenastavený, aby prepisoval staršie úlohy podľa potreby.", eventLogName);
                                if (writeInfoThroughEventStream)
                                    new EventStream().WriteEvent(sourceForInfo, res + defaultSettingMsg + res2,
                                        EventLogEntryType.Information, 0, 0);
                                if (writeInfoThroughTrace)
                                    Trace.TraceData(TraceEventType.Information, 0, res + defaultSettingMsg + res2);
                                // This empty return replaces any size warning held in res, so that
                                // warning reaches only the enabled reporting channels.
                                return ""; // successfuly, return empty string
                            }
                            catch(Exception ex)
                            {
                                res = invalidSettingMsg;
                                if (writeInfoThroughEventStream)
                                    new EventStream().WriteEvent(sourceForInfo, res + defaultSettingMsg,
                                        EventLogEntryType.Error, 0, 0, ex.Message+" in "+ex.StackTrace.ToString());
                                if (writeInfoThroughTrace)
                                    Trace.TraceData(TraceEventType.Error, 0, res + defaultSettingMsg, ex);
                                if (throwEx)
                                    throw new EventLogControlOverflowException(res, ex);
                                return res;
                            }
                        }
                    }

                    // Overflow action already OverwriteAsNeeded: only a size failure above is reported.
                    return res;
                }

                // Reached only when no log had a matching name.
                res = String.Format("EventLog (Zobrazovač udalostí) '{0}' sa v počítači nenachádza.", eventLogName);
                if (writeInfoThroughEventStream)
                    new EventStream().WriteEvent(sourceForInfo, res, EventLogEntryType.Error, 0, 0);
                if (writeInfoThroughTrace)
                    Trace.TraceData(TraceEventType.Error, 0, res);
                if (throwEx)
                    throw new EventLogControlOverflowException(res);
                return res;
            }
            catch (EventLogControlOverflowException ex)
            {
                // Rewraps with the same message, so the caller gets a new
                // EventLogControlOverflowException whose inner exception is the one thrown above.
                // Because this catch comes first, these exceptions never reach the general handler
                // below.
                throw new EventLogControlOverflowException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                // Covers failures outside the inner handlers, for example from
                // EventLog.GetEventLogs or from reading a log's properties.
                res = string.Format("Kontrola nastavenia EventLog-u '{0}'. {1}", eventLogName, ex.Message);
                if (writeInfoThroughEventStream)
                    new EventStream().WriteEvent(sourceForInfo, res, EventLogEntryType.Error, 0, 0, ex.Message+" in "+ex.StackTrace.ToString());
                if (writeInfoThroughTrace)
                    Trace.TraceData(TraceEventType.Error, 0, res);
                if (throwEx)
                    throw new EventLogControlOverflowException(res, ex);
                return res;
            }
        }

    }
}
