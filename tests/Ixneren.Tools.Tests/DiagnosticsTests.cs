/*
 * Checks TraceS, EventStream and the email trace listener against real sinks: a string writer, the
 * Application event log, and an SMTP stub that writes .eml files. Source gives a named TraceS one
 * listener with all levels on, so each test reads exactly what that source wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ixneren.Tools.Diagnostics;
using Xunit;

namespace Ixneren.Tools.Tests
{
    public class DiagnosticsTests
    {
        static TraceS Source(string name, TraceListener l)
        {
            // Listeners are cleared before adding the given one, which drops any left on the same
            // named source by earlier use.
            var t = TraceS.GetTrace(name);
            t.Switch.Level = SourceLevels.All;
            t.Listeners.Clear();
            t.Listeners.Add(l);
            return t;
        }

        [Fact]
        public void TraceS_WritesToItsListeners()
        {
            var w = new StringWriter();
            var t = Source("LibTestsTrace", new TextWriterTraceListener(w));
            Assert.True(t.TraceWarning("Sklad {0} je prázdny", 7));
            // The 1.5 seconds are written as 1500 ms after the text, as the later assertion
            // expects.
            Assert.True(t.TraceTimeSpan(TraceEventType.Information, "Import", TimeSpan.FromSeconds(1.5)));
            // Flushing makes the listener write everything to w before w is read.
            t.Flush();
            Assert.Contains("Sklad 7 je prázdny", w.ToString());
            Assert.Contains("Import Trvanie: 1500 (ms).", w.ToString());
        }

        /// <summary>
        /// Throws on every write, so any trace through this listener fails.
        /// </summary>
        class FailingListener : TraceListener
        {
            public override void Write(string m) => throw new IOException("disk full");
            public override void WriteLine(string m) => throw new IOException("disk full");
        }

        [Fact]
        public void TraceS_ReportsFailureByResultOrByThrowing()
        {
            var t = Source("LibTestsFail", new FailingListener());
            // A failed write is reported as false, and the IOException is kept in
            // ThrowedException. A separately constructed source still traces. With ThrowException
            // set, the failure is thrown instead, wrapped in a plain Exception.
            Assert.False(t.TraceError("x"));
            Assert.IsType<IOException>(t.ThrowedException);
            Assert.True(new TraceS("LibTestsFail2").TraceInformation("ok"));
            t.ThrowException = true;
            var ex = Assert.Throws<Exception>(() => t.TraceWarning("y"));
            Assert.IsType<IOException>(ex.InnerException);
        }

        /// <summary>
        /// Reads every Application log entry for one source, so the Single() below also fails if
        /// entries are left over from an earlier run.
        /// </summary>
        static EventLogEntry[] Entries(string source) =>
            new EventLog("Application").Entries.Cast<EventLogEntry>().Where(e => e.Source == source).ToArray();

        [Fact]
        public void EventStream_CreatesSourceAndWritesEntry()
        {
            Host.Init();
            var es = new EventStream();
            Assert.True(es.CreateSource("LibTestsEs", null, true));
            Assert.True(es.ExistSource("LibTestsEs"));
            // The value 42 comes back as the entry's InstanceId.
            es.WriteEvent("LibTestsEs", "Záloha hotová", EventLogEntryType.Warning, 42, 3);
            var e = Entries("LibTestsEs").Single();
            Assert.Equal("Záloha hotová", e.Message);
            Assert.Equal(EventLogEntryType.Warning, e.EntryType);
            Assert.Equal(42, e.InstanceId);
            // Deletion is checked through EventLog.SourceExists, independently of the library's
            // ExistSource.
            Assert.True(es.DeleteSource("LibTestsEs"));
            Assert.False(EventLog.SourceExists("LibTestsEs"));
        }

        [Fact]
        public void CheckEventLogSettings_ReportsLogStateAndMissingLog()
        {
            Host.Init();
            // Mono's file log keeps DoNotOverwrite and cannot change it: reported as not set right.
            string res = TraceS.CheckEventLogSettings(false, false, "LibTestsChk", false, true, null, null, "Application");
            Assert.Contains("'Application' nie je nastavený správne", res);
            Assert.Contains("5120KB", res);
            // The check also logs its report as an Error entry under LibTestsChk, and that entry's
            // message starts with the returned text.
            Assert.Contains(Entries("LibTestsChk"), e => e.EntryType == EventLogEntryType.Error && e.Message.StartsWith(res));
            // The same check with the first two flags true and 4096 throws
            // EventLogControlOverflowException.
            Assert.Throws<TraceS.EventLogControlOverflowException>(() =>
                TraceS.CheckEventLogSettings(true, true, "LibTestsChk", false, true, null, 4096, "Application"));
            // A log name that does not exist is reported in the returned text rather than thrown.
            Assert.Contains("sa v počítači nenachádza", TraceS.CheckEventLogSettings(false, false, null, false, false, null, null, "NoSuchLog"));
        }

        [Fact]
        public void EmailTraceListener_SendsThroughConfiguredSmtp()
        {
            string dir = Path.Combine(Host.Temp, "mail");
            // The stub listens on port 28125 and stores each received mail in dir as an .eml file.
            var smtp = Host.Stub("smtp/smtp_stub.py", 28125, $"\"{dir}\"");
            try
            {
                // ToAddress splits on ';' into two envelope recipients, and MailPriority high
                // becomes X-Priority 1.
                var l = new EmailTraceListener("FromAddress='trace@meltetix.test' ToAddress='ops@meltetix.test;dev@meltetix.test' SubjectPrefix='[LT]' MailPriority='high'");
                Assert.True(Source("LibTestsMail", l).TraceError("Zariadenie {0} neodpoveda", "COM3"));
                string mail = File.ReadAllText(Directory.GetFiles(dir, "*.eml").Single());
                Assert.Contains("X-Envelope-To: <ops@meltetix.test>, <dev@meltetix.test>", mail);
                // The subject is the prefix, then the event type, then the formatted message.
                Assert.Contains("Subject: [LT] Error Zariadenie COM3 neodpoveda", mail);
                Assert.Contains("X-Priority: 1", mail);
                // The body is base64-encoded UTF-8 after the blank line that ends the headers.
                string body = Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\r\n\r\n") + 4)));
                Assert.StartsWith("Zariadenie COM3 neodpoveda\nId = 0", body);
                Assert.Contains("TraceInfo", body);
                // The mail is deleted so that Single() finds only the next one.
                File.Delete(Directory.GetFiles(dir, "*.eml").Single());
                Source("LibTestsMail", l).TraceEvent(TraceEventType.Warning, 5, "Sklad {0} je prazdny", 7);
                Assert.Contains("Subject: [LT] Warning Sklad 7 je prazdny", File.ReadAllText(Directory.GetFiles(dir, "*.eml").Single()));
            }
            finally { smtp.Kill(); smtp.WaitForExit(); }
        }
    }
}
