/*
 * Exercises the CL8000L device driver against a test Terminal opened for each test. Items, users
 * and records go through the driver and are read back through its CL8000LCommunicator. Unlike the
 * ALVEVIA databank, ImportRecords here takes records off the terminal, so the record count falls
 * as they are read.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Meltetix.Objects;
using Xunit;

namespace Drivers.Tests
{
    public class CL8000LTests
    {
        static CL8000L.DeviceCL8000L Device(string serial = Terminal.ID) =>
            new CL8000L.DeviceCL8000L(1, 115200, serial) { ObjectCreator = new ObjectCreator(), ProgessBar = new Bar() };

        static Item Item(string code, string name, decimal price) =>
            new Item { Name = name, Price = price, Quantity = 1, BarCodes = new BarCodes { new BarCode(code) } };

        [Fact]
        public void ExportItems_AddsRefusesDuplicateAndUpdates()
        {
            // The thread's culture is saved so it can be set back at the end; otherwise later code
            // on this thread would run under sk-SK.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("sk-SK"); // decimal comma on the host, point on the terminal
            using (new Terminal())
            using (var dev = Device())
            {
                // The second item's code is only a space. Its result at index 2 reports a missing
                // barcode, so a blank code counts as empty. The price 0.45 reads back exactly
                // despite the decimal-separator change.
                var items = dev.ExportItems(new ItemsI { Item("8590001000035", "Guma", 0.45m), Item(" ", "Bez kodu", 1) }, false);
                Assert.Equal(0.45m, dev.CL8000LCommunicator.GetItem("8590001000035").Price);
                Assert.Contains("nemá vyplnený čiarový kód", items[2].ErrorObject.Text);
                // Code 8590001000011 already exists, so adding it without the update flag fails.
                // With the flag, the name is replaced.
                Assert.Contains("Nepodarilo sa pridať", dev.ExportItems(new ItemsI { Item("8590001000011", "Pero", 3) }, false)[1].ErrorObject.Text);
                dev.ExportItems(new ItemsI { Item("8590001000011", "Pero cierne", 3) }, true);
                Assert.Equal("Pero cierne", dev.CL8000LCommunicator.GetItem("8590001000011").Name);
            }
            Thread.CurrentThread.CurrentCulture = culture;
        }

        [Fact]
        public void DeleteAllItems_EmptiesItemTable()
        {
            using (new Terminal())
            using (var dev = Device())
            {
                dev.DeleteAllItems();
                Assert.Null(dev.CL8000LCommunicator.GetItem("8590001000011"));
            }
        }

        /// <summary>
        /// Two records come back with users Jana and Peter. The second record has no serials and
        /// gets null rather than an empty list. After import the count is 0.
        /// </summary>
        [Fact]
        public void ImportRecords_ReadsRecordsWithUsersItemsAndSerials()
        {
            using (new Terminal())
            using (var dev = Device())
            {
                Assert.Equal(2, dev.GetCountRecords());
                var recs = dev.ImportRecords();
                Assert.Equal(new[] { "Jana", "Peter" }, recs.Select(r => r.UserObject.Name));
                Assert.Equal("Pero modre", recs[0].ItemObject.Name);
                Assert.Equal(new[] { "SN-A1", "SN-A2" }, recs[0].SerialNumbersObject.Select(s => s.SerialNo));
                Assert.Null(recs[1].SerialNumbersObject);
                Assert.Equal(0, dev.GetCountRecords());
            }
        }

        /// <summary>
        /// GetUser takes the number 3 for UserCode "3". DeleteAllUsers leaves the user count at 0.
        /// </summary>
        [Fact]
        public void Users_ExportThenDeleteAll()
        {
            using (new Terminal())
            using (var dev = Device())
            {
                dev.ExportUsers(new UsersI { new User { UserCode = "3", Name = "Eva", Password = "33" } });
                Assert.Equal("Eva", dev.CL8000LCommunicator.GetUser(3).UserName);
                dev.DeleteAllUsers();
                Assert.Equal(0, dev.CL8000LCommunicator.GetCountUsers());
            }
        }

        [Fact]
        public void Login_RefusesOtherSerialNumber()
        {
            using (new Terminal())
            using (var dev = Device("CL8K-9999"))
                Assert.Contains("sériovým číslom", Assert.Throws<Exception>(() => dev.TestCommunication()).Message);
        }

        /// <summary>
        /// The pairs are swapped from the ALVEVIA test: here Item is given "0" and User is given
        /// "".
        /// </summary>
        [Fact]
        public void Parse_EmptyOrZeroIsNoItemOrUser()
        {
            Assert.Null(CL8000L.Item.Parse("0"));
            Assert.Null(CL8000L.User.Parse(""));
        }

        /// <summary>
        /// OnValue requests close at the first progress report, so ImportRecords throws after the
        /// first record. The remaining count of 1 shows that this record was already taken off the
        /// terminal.
        /// </summary>
        [Fact]
        public void CloseRequest_StopsImportAfterFirstRecord()
        {
            using (new Terminal())
            using (var dev = Device())
            {
                ((Bar)dev.ProgessBar).OnValue = v => dev.CloseRequest = true;
                Assert.Throws<OperationCanceledException>(() => dev.ImportRecords());
                dev.CloseRequest = false;
                Assert.Equal(1, dev.GetCountRecords());
            }
        }
    }
}
