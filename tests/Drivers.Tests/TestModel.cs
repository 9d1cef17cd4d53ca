using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BarcObjectModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Drivers.Tests
{
    // Test-only model (the real one lives in the Meltetix assembly).
    class Err : IError { public string Text { get; set; } }
    class Cust : ICustomer { public string CustomerCode { get; set; } }
    class Bc : IBarCode { public string Code { get; set; } }
    class Itm : IItem
    {
        public string Id { get; set; } public string Name { get; set; } public decimal Quantity { get; set; }
        public decimal Price { get; set; } public string Text { get; set; } public Status Status { get; set; }
        public IBarCodes BarCodesObject { get; set; } public IError ErrorObject { get; set; }
        public object Clone() => MemberwiseClone();
    }
    class Usr : IUser { public string UserCode { get; set; } public string Name { get; set; } public string Password { get; set; } public IError ErrorObject { get; set; } }
    class Sn : ISerialNumber { public string SerialNo { get; set; } public IError ErrorObject { get; set; } public object Clone() => MemberwiseClone(); }
    class Rec : IRecord
    {
        public IBarCode BarCodeObject { get; set; } public decimal Quantity { get; set; } public decimal ActualQuantity { get; set; }
        public decimal Price { get; set; } public string Name { get; set; } public string Place { get; set; } public bool ReqSNs { get; set; }
        public DateTime ScanDateTime { get; set; } public IUser UserObject { get; set; } public IItem ItemObject { get; set; }
        public ISerialNumbers SerialNumbersObject { get; set; } public IError ErrorObject { get; set; }
    }
    class Doc : IDocument
    {
        public string Id { get; set; } public string DocumentId { get; set; } public DocumentType DocumentType { get; set; }
        public string Text { get; set; } public decimal Price { get; set; } public decimal ActualPrice { get; set; }
        public int RecordsCount { get; set; } public Status Status { get; set; } public ICustomer CustomerObject { get; set; }
        public IUser UserObject { get; set; } public IRecords RecordsObject { get; set; } public IError ErrorObject { get; set; }
    }
    class Codes : List<IBarCode>, IBarCodes { }
    class Items : List<IItem>, IItems { }
    class Users : List<IUser>, IUsers { }
    class Recs : List<IRecord>, IRecords { }
    class Sns : List<ISerialNumber>, ISerialNumbers { }
    class Docs : List<IDocument>, IDocuments { public Docs() { } public Docs(IEnumerable<IDocument> d) : base(d) { } }

    class Creator : IObjectCreator
    {
        public IError CreateError() => new Err();
        public IError CreateError(Exception ex) => new Err { Text = ex.Message };
        public ICustomer CreateCustomer() => new Cust();
        public IBarCode CreateBarCode(string code) => new Bc { Code = code };
        public IBarCodes CreateBarCodes() => new Codes();
        public IItem CreateItem() => new Itm();
        public IItem CreateItem(string id, string code, string name, decimal quantity, decimal price, string text, Status status) =>
            new Itm { Id = id, BarCodesObject = new Codes { CreateBarCode(code) }, Name = name, Quantity = quantity, Price = price, Text = text, Status = status };
        public IItems CreateItems() => new Items();
        public IUser CreateUser() => new Usr();
        public IUser CreateUser(string userCode, string firstName, string lastName, string name, string password) => new Usr { UserCode = userCode, Name = name, Password = password };
        public IUsers CreateUsers() => new Users();
        public IRecord CreateRecord() => new Rec();
        public IRecords CreateRecords() => new Recs();
        public ISerialNumber CreateSerialNumber() => new Sn();
        public ISerialNumbers CreateSerialNumbers() => new Sns();
        public IDocument CreateDocumet() => new Doc();
        public IDocuments CreateDocumets() => new Docs();
    }

    /// <summary>Progress that can run an action at a given value (used to cancel mid-run).</summary>
    class Bar : IProgessBar
    {
        public Action<int> OnValue = v => { };
        public void ProgressSet(int maximum, string text) { }
        public int ProgressValue { set => OnValue(value); }
        public void ProgressReset() { }
    }

    /// <summary>The terminal stand-in (stubs/terminal/start.sh) on COM1 of a temp folder, made the current folder.</summary>
    sealed class Terminal : IDisposable
    {
        public const string ID = "CL8K-0001";
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "drv" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string pid;

        public Terminal()
        {
            Assert.Contains("ptyshim", Environment.GetEnvironmentVariable("LD_PRELOAD") ?? ""); // set by obj/shim.runsettings
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs/terminal/start.sh"))) root = Path.GetDirectoryName(root);
            var p = Process.Start(new ProcessStartInfo("bash", $"stubs/terminal/start.sh \"{dir}\" 1 stubs/terminal/sample-data.json")
            { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true });
            pid = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Process.Start("kill", pid).WaitForExit();
            Directory.Delete(dir, true);
        }
    }
}
