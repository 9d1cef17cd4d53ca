using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Meltetix.Tests
{
    /// <summary>
    /// The jobs of the file job (Main -> Processing -> Databank -> driver) against the terminal stand-in.
    /// </summary>
    public class ProcessingTests
    {
        /// <summary>
        /// One item 111, user 1 with PIN 1234, and one record with serials SN1 and SN2. Document D1
        /// (type P) has one record with SN9, and V1 has no records.
        /// </summary>
        const string Data = @"{""id"":""T1"",""items"":[{""code"":""111"",""quantity"":""5"",""price"":""1.2"",""name"":""Stare"",""attribute"":""1""}],
""users"":[{""id"":""1"",""name"":""Jano"",""pin"":""1234""}],
""records"":[{""code"":""111"",""quantity"":""2"",""user"":""1"",""time"":""2026-12-01T08:30"",""serials"":[""SN1"",""SN2""]}],
""documents"":[{""documentId"":1,""type"":""P"",""text"":""Prijem"",""price"":""6"",""customer"":""C1"",""user"":""1"",""id"":""D1"",
""records"":[{""code"":""111"",""quantity"":""5"",""actualQuantity"":""2"",""price"":""1.2"",""name"":""Stare"",""place"":""A1"",""user"":""1"",""serials"":[""SN9""]}]},
{""documentId"":2,""type"":""V"",""text"":""Vydaj"",""id"":""V1"",""records"":[]}]}";

        /// <summary>
        /// A null type leaves out Setup entirely, which the NoConnect case relies on.
        /// </summary>
        static string Req(string type, string commands, string port = "COM1") =>
            "<Barc xmlns='http://wellarex.com/schemas/Barc/1.4/requestCommands.xsd'>" + (type == null ? "" :
            "<s:Setup xmlns:s='http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd'><s:Device><s:Type>" + type + "</s:Type><s:RS232 Port='" + port + "' Speed='115200'/></s:Device></s:Setup>") +
            "<Commands>" + commands + "</Commands></Barc>";

        static string Cmd(string op, string body = "") => "<Command Operation='" + op + "'>" + body + "</Command>";
        static string Item(string code, string name) => "<Items><Item><Name>" + name + "</Name><Price>2</Price><BarCodes><BarCode>" + code + "</BarCode></BarCodes></Item></Items>";
        static string Users(string pin) => "<Users><User><UserCode>2</UserCode><Name>Fero</Name><Password>" + pin + "</Password></User></Users>";
        static string Doc(string id, string body = "") => "<Documents><Document Id='" + id + "'><DocumentType>Input</DocumentType>" + body + "</Document></Documents>";

        const string Rec = "<Records><Record><BarCode>111</BarCode><Quantity>3</Quantity><SerialNumbers><SerialNumber>X1</SerialNumber></SerialNumbers></Record></Records>";

        /// <summary>
        /// Answer elements sit in a namespace, so they are matched by local name only.
        /// </summary>
        static XElement Answer(XDocument a, string op) => a.Descendants().Single(e => e.Name.LocalName == "Command" && (string)e.Attribute("Operation") == op);
        static string[] Values(XContainer e, string name) => e.Descendants().Where(x => x.Name.LocalName == name).Select(x => x.Value).ToArray();
        /// <summary>
        /// The root-level Error element carries the Count of failed commands for the whole job.
        /// </summary>
        static XElement Error(XDocument a) => a.Root.Elements().Single(e => e.Name.LocalName == "Error");

        [Fact]
        public void CL8000L_ItemsUsersRecords()
        {
            using (var t = new TerminalFixture(Data))
            {
                var a = t.Job(Req("CipherLab8000L", Cmd("AddItems", Item("111", "Jablko")) + Cmd("UpdateItems", Item("111", "Jablko")) + Cmd("AddUsers", Users("4321"))
                    + Cmd("GetCountRecords") + Cmd("GetAllRecords") + Cmd("DeleteAllUsers") + Cmd("DeleteAllItems")));
                // Item 111 already exists, so adding it gives exactly one error while updating it
                // gives none.
                Assert.Single(Values(Answer(a, "AddItems"), "Error"));
                Assert.Empty(Values(Answer(a, "UpdateItems"), "Error"));
                Assert.Equal("1", Values(Answer(a, "GetCountRecords"), "Value")[0]);
                var rec = Answer(a, "GetAllRecords");
                Assert.Equal(new[] { "SN1", "SN2" }, Values(rec, "SerialNumber"));
                // The record answer must resolve the item name, already updated to Jablko, and the
                // user name Jano.
                Assert.Contains("Jablko", Values(rec, "Name"));
                Assert.Contains("Jano", Values(rec, "Name"));
                Assert.Empty(Values(Answer(a, "DeleteAllUsers"), "Error").Concat(Values(Answer(a, "DeleteAllItems"), "Error")));
                // Count 1 matches the single failing AddItems.
                Assert.Equal("1", (string)Error(a).Attribute("Count"));
            }
        }

        [Fact]
        public void EV_ItemsUsersRecords()
        {
            using (var t = new TerminalFixture(Data))
            {
                // Item 222 is new here, so AddItems must not fail.
                var a = t.Job(Req("CipherLab8000LEV", Cmd("AddItems", Item("222", "Hruska")) + Cmd("UpdateItems", Item("111", "Jablko")) + Cmd("AddUsers", Users("43210"))
                    + Cmd("GetCountRecords") + Cmd("GetAllRecords") + Cmd("DeleteAllUsers") + Cmd("DeleteAllItems")));
                Assert.Empty(Values(Answer(a, "AddItems"), "Error").Concat(Values(Answer(a, "UpdateItems"), "Error")));
                // On this type, adding the user yields exactly one error.
                Assert.Single(Values(Answer(a, "AddUsers"), "Error"));
                Assert.Equal("1", Values(Answer(a, "GetCountRecords"), "Value")[0]);
                // On this type GetAllRecords returns the serial of D1's record, SN9, not the
                // top-level SN1 and SN2.
                Assert.Equal(new[] { "SN9" }, Values(Answer(a, "GetAllRecords"), "SerialNumber"));
                Assert.Contains("Jablko", Values(Answer(a, "GetAllRecords"), "Name"));
                Assert.Equal("1", (string)Error(a).Attribute("Count"));
            }
        }

        [Fact]
        public void EV_Documents()
        {
            using (var t = new TerminalFixture(Data))
            {
                var a = t.Job(Req("CipherLab8000LEV", Cmd("GetCountDocuments", "<DocumentType>Input</DocumentType>") + Cmd("GetDocumentsList", "<DocumentType>None</DocumentType>")
                    + Cmd("GetAllDocuments", "<DocumentType>Input</DocumentType>") + Cmd("GetDocuments", Doc("D1")) + Cmd("GetFullDocuments", Doc("D1"))
                    + Cmd("AddDocuments", Doc("D2", "<Text>Novy</Text>" + Rec))
                    + Cmd("DeleteDocuments", Doc("D1"))));
                // Only D1 counts as Input. None in the list request returns both documents.
                Assert.Equal("1", Values(Answer(a, "GetCountDocuments"), "Value")[0]);
                Assert.Equal(2, Values(Answer(a, "GetDocumentsList"), "Document").Length);
                Assert.Single(Values(Answer(a, "GetAllDocuments"), "Document"));
                Assert.Equal("Prijem", Values(Answer(a, "GetDocuments"), "Text")[0]);
                // The full form includes the document records with their serials.
                Assert.Equal(new[] { "SN9" }, Values(Answer(a, "GetFullDocuments"), "SerialNumber"));
                Assert.Equal("0", (string)Error(a).Attribute("Count"));

                // The same fixture is reused, so this job sees D2 added and D1 deleted by the
                // first job.
                a = t.Job(Req("CipherLab8000LEV", Cmd("UpdateDocuments", Doc("D2", "<Text>Zmena</Text>" + Rec)) + Cmd("GetFullDocuments", Doc("D2"))
                    + Cmd("DeleteAllDocuments", "<DocumentType>Input</DocumentType>") + Cmd("GetCountDocuments", "<DocumentType>None</DocumentType>")));
                // Only the Text directly under Document is taken, not Text elements inside
                // records.
                Assert.Equal("Zmena", Answer(a, "GetFullDocuments").Descendants().Single(e => e.Name.LocalName == "Text" && e.Parent.Name.LocalName == "Document").Value);
                // The update replaced D2's records, leaving only serial X1.
                Assert.Equal(new[] { "X1" }, Values(Answer(a, "GetFullDocuments"), "SerialNumber"));
                // After deleting all Input documents only V1 remains, so the count is 1.
                Assert.Equal("1", Values(Answer(a, "GetCountDocuments"), "Value")[0]);
                Assert.Equal("0", (string)Error(a).Attribute("Count"));
            }
        }

        [Fact]
        public void FailingCommandIsItsOwnErrorWhileOthersRun()
        {
            using (var t = new TerminalFixture(Data))
            {
                // This type fails GetCountDocuments, but GetCountRecords in the same job must
                // still answer.
                var a = t.Job(Req("CipherLab8000L", Cmd("GetCountDocuments") + Cmd("GetCountRecords")));
                // The failure is reported inside the command's own answer with Type Undefined.
                Assert.Equal("Undefined", (string)Answer(a, "GetCountDocuments").Elements().Single(e => e.Name.LocalName == "Error").Attribute("Type"));
                Assert.Equal("1", Values(Answer(a, "GetCountRecords"), "Value")[0]);
                Assert.Equal("1", (string)Error(a).Attribute("Count"));
            }
        }

        [Fact]
        public void StopOfProgressWindowCancelsEmbeddedJob()
        {
            // The flag is static and set before the job, so the job sees a stop request and
            // answers with its user-cancel text.
            Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressRequestToClose = true;
            var a = XDocument.Parse(new BarcEmbedded().MakeOperation(Req("CipherLab8000LEV", Cmd("GetCountRecords"))));
            Assert.Equal("Akcia prerušená užívateľom.", Values(Error(a), "Text")[0]);
        }

        [Fact]
        public void FileJobErrorIsShownAndEnds()
        {
            string shown = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                // The timer captures and closes the message box that Main shows, so Main can
                // return.
                timer.Tick += (s, e) =>
                {
                    var f = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(x => x.Visible);
                    if (f == null) return;
                    shown = f.Text;
                    f.Close();
                };
                timer.Start();
                Program.Main(new[] { "/in:request.xml" });
            }
            // The error box is captioned with the application name.
            Assert.Equal("Meltetix", shown);
        }

        [Theory]
        [InlineData("CipherLab8000LEV", "COM7", "")]
        [InlineData(null, "COM1", "V požadovanom úkone chýba nastavenie.")]
        public void NoConnect(string type, string port, string text)
        {
            // An empty fixture is enough, because no command may run when the connection fails.
            using (var t = new TerminalFixture("{}"))
            {
                var a = t.Job(Req(type, Cmd("GetCountRecords"), port));
                // A wrong port or a missing Setup must both end as NoConnect. An empty expected
                // text matches any message.
                Assert.Equal("NoConnect", (string)Error(a).Attribute("Type"));
                Assert.Contains(text, Values(Error(a), "Text")[0]);
                // On NoConnect the answer carries no Command elements at all.
                Assert.DoesNotContain(a.Descendants(), e => e.Name.LocalName == "Command");
            }
        }
    }
}
