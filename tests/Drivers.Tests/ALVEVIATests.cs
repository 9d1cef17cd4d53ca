/*
 * Exercises the ALVEVIA databank driver against a test Terminal that each test opens and disposes
 * around its own calls. The helpers build a driver bound to a serial number, input-document stubs
 * and simple items, and FirstRecord reads back the first record of document PR-001. The assertions
 * expect the terminal to start with input documents PR-001 and PR-002, issue document VY-001, two
 * records in PR-001, users Jana and Peter, and item 8590001000011. The last test bypasses the
 * driver object and sends an AddItems XML request through the embedded operation path.
 */
using System;
using System.Linq;
using Meltetix.Objects;
using DatabankCL8000EV = ALVEVIA.DatabankCL8000EV;
using Record = Meltetix.Objects.Record;
using BarcObjectModel;
using Xunit;

namespace Drivers.Tests
{
    public class ALVEVIATests
    {
        /// <summary>
        /// The serial defaults to the terminal's own ID, which login accepts;
        /// Login_RefusesOtherSerialNumber passes a different one. The Bar is set because the
        /// CloseRequest test hooks its OnValue callback.
        /// </summary>
        static DatabankCL8000EV Databank(string serial = Terminal.ID) =>
            new DatabankCL8000EV(1, 115200, serial) { ObjectCreator = new ObjectCreator(), ProgessBar = new Bar() };

        /// <summary>
        /// Only Id and type are filled, so a driver call must find each document by Id, or by
        /// DocumentId where a test sets one.
        /// </summary>
        static DocumentsI Docs(params string[] ids)
        {
            var docs = new DocumentsI();
            foreach (var id in ids) docs.Add(new Document { Id = id, DocumentType = DocumentType.Input });
            return docs;
        }

        static Item Item(string code, string name) =>
            new Item { Name = name, Price = 3, Quantity = 1, Status = Status.Processed, BarCodes = new BarCodes { new BarCode(code) } };

        /// <summary>
        /// Goes through the full document rather than the item table, so item changes are seen
        /// through the record that refers to the item.
        /// </summary>
        static IRecord FirstRecord(DatabankCL8000EV db) => db.GetFullDocuments(Docs("PR-001"))[0].RecordsObject[0];

        /// <summary>
        /// The result for the single exported item is read at index 1. Without the update flag an
        /// existing code is refused. With the flag the name is replaced, and PR-001's first record
        /// then shows "Pero cierne", so records take the item name from the item table.
        /// </summary>
        [Fact]
        public void ExportItems_RefusesDuplicateAndUpdates()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                Assert.Contains("už v databanke", db.ExportItems(new ItemsI { Item("8590001000011", "Pero") }, false)[1].ErrorObject.Text);
                db.ExportItems(new ItemsI { Item("8590001000011", "Pero cierne") }, true);
                Assert.Equal("Pero cierne", FirstRecord(db).ItemObject.Name);
            }
        }

        /// <summary>
        /// Clearing the item table leaves the records in place; a record's item lookup then yields
        /// null instead of failing.
        /// </summary>
        [Fact]
        public void DeleteAllItems_EmptiesItemTable()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                db.DeleteAllItems();
                Assert.Null(FirstRecord(db).ItemObject);
            }
        }

        /// <summary>
        /// Before import the terminal reports 2 records. ImportRecords returns both records of
        /// PR-001 in order, each resolved to its item, user and serial numbers.
        /// </summary>
        [Fact]
        public void ImportRecords_ReadsFirstInputDocument()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                Assert.Equal(2, db.GetCountRecords());
                var recs = db.ImportRecords();
                Assert.Equal(new[] { "Pero modre", "Zosit A4" }, recs.Select(r => r.ItemObject.Name));
                Assert.Equal("Jana", recs[0].UserObject.Name);
                Assert.Equal(new[] { "SN-P1", "SN-P2" }, recs[0].SerialNumbersObject.Select(s => s.SerialNo));
            }
        }

        /// <summary>
        /// User 2 is sent as Petra and then shows as PR-002's user, so a document resolves its user
        /// by code at read time. The user with an empty Password gets an error mentioning PIN while
        /// the valid one gets none. After DeleteAllUsers the document still has a user object, but
        /// its Name is null.
        /// </summary>
        [Fact]
        public void Users_ExportValidatesThenDeleteAll()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                var users = db.ExportUsers(new UsersI { new User { UserCode = "2", Name = "Petra", Password = "22" }, new User { UserCode = "4", Name = "Bez PIN", Password = "" } });
                Assert.Null(users[0].ErrorObject);
                Assert.Contains("PIN", users[1].ErrorObject.Text);
                Assert.Equal("Petra", db.GetDocuments(Docs("PR-002"))[0].UserObject.Name);
                db.DeleteAllUsers();
                Assert.Null(db.GetDocuments(Docs("PR-002"))[0].UserObject.Name);
            }
        }

        /// <summary>
        /// DocumentType.None counts every type, giving 3. The Input list keeps terminal order,
        /// PR-001 then PR-002, and carries headers only: RecordsObject stays null while Status is
        /// filled, with PR-002 marked Changed.
        /// </summary>
        [Fact]
        public void DocumentCountsAndList_FilterByType()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                Assert.Equal(3, db.GetCountDocuments(DocumentType.None));
                var list = db.GetDocumentsList(DocumentType.Input);
                Assert.Equal(new[] { "PR-001", "PR-002" }, list.Select(d => d.Id));
                Assert.All(list, d => Assert.Equal(DocumentType.Input, d.DocumentType));
                Assert.Equal(Status.Changed, list[1].Status);
                Assert.Null(list[0].RecordsObject);
            }
        }

        /// <summary>
        /// Unlike GetDocumentsList, this fills records: 2 for PR-001, none for PR-002 (null and
        /// empty both count as 0 here), and 1 for VY-001, the issue document.
        /// </summary>
        [Fact]
        public void GetAllDocuments_ReadsEveryTypeWithRecords()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                var all = db.GetAllDocuments(DocumentType.None);
                Assert.Equal(new[] { 2, 0, 1 }, all.Select(d => d.RecordsObject?.Count ?? 0));
                Assert.Equal(DocumentType.Issue, all[2].DocumentType);
            }
        }

        /// <summary>
        /// The second stub has no Id but has DocumentId "3", so it is found by number and comes
        /// back as VY-001. Headers give RecordsCount and the customer but no records.
        /// GetFullDocuments adds the records with their serials, and an unknown Id yields an entry
        /// with ErrorObject rather than an exception.
        /// </summary>
        [Fact]
        public void GetDocuments_HeaderOnlyAndFull()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                var docs = Docs("PR-001", "");
                docs[1].DocumentId = "3";
                var heads = db.GetDocuments(docs);
                Assert.Equal(2, heads[0].RecordsCount);
                Assert.Null(heads[0].RecordsObject);
                Assert.Equal("VY-001", heads[1].Id);
                Assert.Equal("C001", heads[0].CustomerObject.CustomerCode);
                var full = db.GetFullDocuments(Docs("PR-001", "NIE-JE"));
                Assert.Equal(new[] { "SN-P1", "SN-P2" }, full[0].RecordsObject[0].SerialNumbersObject.Select(s => s.SerialNo));
                Assert.Contains("nenachádza", full[1].ErrorObject.Text);
            }
        }

        /// <summary>
        /// Deleting PR-001 by Id and document number 3 (VY-001) leaves only PR-002.
        /// DeleteAllDocuments(Input) then removes it, so the count over all types falls to 0.
        /// </summary>
        [Fact]
        public void DeleteDocuments_ByIdAndNumber_ThenAllOfType()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                var docs = Docs("PR-001", "");
                docs[1].DocumentId = "3";
                db.DeleteDocuments(docs);
                Assert.Equal(new[] { "PR-002" }, db.GetDocumentsList(DocumentType.None).Select(d => d.Id));
                db.DeleteAllDocuments(DocumentType.Input);
                Assert.Equal(0, db.GetCountDocuments(DocumentType.None));
            }
        }

        /// <summary>
        /// The batch holds a new document and PR-002, which the terminal marks Changed. Even with
        /// the flag true, PR-002 is refused while PR-010 goes through. Reading PR-010 back shows
        /// user code 2 resolved to Peter, the text, and both serials. Adding the existing PR-001
        /// with the flag false is refused.
        /// </summary>
        [Fact]
        public void AddDocuments_SendsRecordsWithSerials_AndRefusesChanged()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                var doc = new Document { Id = "PR-010", DocumentType = DocumentType.Input, Text = "Príjem č.1", UserObject = new User { UserCode = "2" },
                    RecordsObject = new RecordsI { new Record { BarCodeObject = new BarCode("8590001000028"), Quantity = 2, Name = "Zosit A4",
                        SerialNumbersObject = new SerialNumbersI { new SerialNumber("SN-N1"), new SerialNumber("SN-N2") } } } };
                var changed = Docs("PR-002")[0];
                var result = db.AddDocuments(new DocumentsI { doc, changed }, true);
                Assert.Null(result[0].ErrorObject);
                Assert.Contains("urobené zmeny", result[1].ErrorObject.Text);
                var added = db.GetFullDocuments(Docs("PR-010"))[0];
                Assert.Equal(DocumentType.Input, added.DocumentType);
                Assert.Equal("Peter", added.UserObject.Name);
                Assert.Equal("Príjem č.1", added.Text);
                Assert.Equal(new[] { "SN-N1", "SN-N2" }, added.RecordsObject[0].SerialNumbersObject.Select(s => s.SerialNo));
                Assert.Contains("už v databanke", db.AddDocuments(Docs("PR-001"), false)[0].ErrorObject.Text);
            }
        }

        /// <summary>
        /// User "0" and an empty item string parse to null, meaning no user or item. A serial
        /// number deserialized from XML takes SerialNo from the SNo element, and an Error element
        /// beside it does not stop the conversion.
        /// </summary>
        [Fact]
        public void Parse_EmptyOrZeroIsNoUserOrItem_SerialNumberFromItsElement()
        {
            Assert.Null(ALVEVIA.User.Parse("0"));
            Assert.Null(ALVEVIA.Item.Parse(""));
            var sn = (ALVEVIA.SN)new System.Xml.Serialization.XmlSerializer(typeof(ALVEVIA.SN))
                .Deserialize(new System.IO.StringReader("<SN><SNo>NC1EB0C10000008</SNo><Error>Doklad je len na vyúčtovanie</Error></SN>"));
            Assert.Equal("NC1EB0C10000008", ALVEVIA.SN.ConvertToModel(sn, new ObjectCreator()).SerialNo);
        }

        /// <summary>
        /// A serial other than Terminal.ID makes TestCommunication throw a plain Exception whose
        /// message names the serial number.
        /// </summary>
        [Fact]
        public void Login_RefusesOtherSerialNumber()
        {
            using (new Terminal())
            using (var db = Databank("CL8K-9999"))
                Assert.Contains("sériovým číslom", Assert.Throws<Exception>(() => db.TestCommunication()).Message);
        }

        /// <summary>
        /// OnValue sets CloseRequest once progress reaches 1, after the first document is deleted,
        /// and the delete then throws OperationCanceledException. CloseRequest is cleared before
        /// the check so the list can be read. PR-002 and VY-001 remain.
        /// </summary>
        [Fact]
        public void CloseRequest_StopsDeletingAfterFirstDocument()
        {
            using (new Terminal())
            using (var db = Databank())
            {
                ((Bar)db.ProgessBar).OnValue = v => db.CloseRequest = v == 1;
                Assert.Throws<OperationCanceledException>(() => db.DeleteDocuments(Docs("PR-001", "PR-002")));
                db.CloseRequest = false;
                Assert.Equal(new[] { "PR-002", "VY-001" }, db.GetDocumentsList(DocumentType.None).Select(d => d.Id));
            }
        }

        [Fact]
        public void StopOfProgressWindowCancelsRemainingItemsOfJob()
        {
            // InnerProgress2.Progress is one shared static window, so the handler is removed in
            // finally to keep it from acting in other tests.
            var progress = Ixneren.Tools.Windows.Forms.InnerProgress2.Progress;
            // The |= keeps the close request set once any text starting "Plním položky" has
            // appeared, even if later text differs.
            Ixneren.Tools.Windows.Forms.InnerProgress2.TextChangedHandler stop = (s, e) => progress.ProgressRequestToClose |= progress.ProgressText.StartsWith("Plním položky");
            progress.TextChanged += stop;
            try
            {
                using (new Terminal())
                {
                    // Builds 2000 items named P0 to P1999 with codes 9000000 to 9001999, so a stop
                    // partway leaves some items done and some cancelled.
                    string items = string.Concat(Enumerable.Range(0, 2000).Select(n => "<Item><Name>P" + n + "</Name><BarCodes><BarCode>" + (9000000 + n) + "</BarCode></BarCodes></Item>"));
                    // The request sets up a CipherLab8000LEV device on COM1 at 115200 and sends a
                    // single AddItems command carrying all 2000 items; the whole answer comes back
                    // as one string.
                    string answer = new Meltetix.BarcEmbedded().MakeOperation("<Barc xmlns='http://wellarex.com/schemas/Barc/1.4/requestCommands.xsd'><s:Setup xmlns:s='http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd'>"
                        + "<s:Device><s:Type>CipherLab8000LEV</s:Type><s:RS232 Port='COM1' Speed='115200'/></s:Device></s:Setup><Commands><Command Operation='AddItems'><Items>" + items + "</Items></Command></Commands></Barc>");
                    // Each cancelled item carries the stop message. A count from 1 to 1999 means
                    // at least one item was cancelled and at least one was not.
                    Assert.InRange(System.Text.RegularExpressions.Regex.Matches(answer, "Akcia prerušená užívateľom.").Count, 1, 1999);
                }
            }
            finally
            {
                progress.TextChanged -= stop;
            }
        }
    }
}
