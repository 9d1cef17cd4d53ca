namespace ALVEVIA
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO.Ports;
  using System.Runtime.InteropServices;
  using System.Text;
  using static Ixneren.Tools.Windows.Forms.InnerProgress2;

  /// <summary>
  /// Serial link to the terminal with the extended firmware. One line per command, fields split by
  /// TAB; the terminal answers with zero or more "&lt;tag&gt;\t&lt;line&gt;" lines (H document header,
  /// R record, I item, U user, S serial number), then "OK" / "OK\t&lt;value&gt;" or "ERR\t&lt;text&gt;".
  /// The port opens with the first command.
  /// </summary>
  [ComVisible(false)]
  public class ALVEVIACommunicator
  {
    private const int Timeout = 5000;
    private SerialPort port;

    public ALVEVIACommunicator(int port, int baud)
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

    /// <summary>Sends a command, collects the tagged lines and returns the closing answer line.</summary>
    private string Send(List<string[]> lines, params string[] command)
    {
      if (!this.port.IsOpen)
        this.port.Open();
      this.port.WriteLine(string.Join("\t", command));
      while (true)
      {
        string line = this.port.ReadLine().TrimEnd('\r');
        if (line.StartsWith("OK") || line.StartsWith("ERR"))
          return line;
        lines.Add(line.Split(new char[] { '\t' }, 2));
      }
    }

    /// <summary>The value of an OK answer (null when it has none); an ERR answer throws its text.</summary>
    private string Value(List<string[]> lines, params string[] command)
    {
      string answer = this.Send(lines, command);
      if (!answer.StartsWith("OK"))
        throw new Exception(answer.Substring(answer.IndexOf('\t') + 1));
      return answer.Length > 3 ? answer.Substring(3) : null;
    }

    private string Value(params string[] command)
    {
      return this.Value(null, command);
    }

    /// <summary>Reads the documents of an answer: each header with its user, records, items and serial numbers.</summary>
    private Documents ReadDocuments(params string[] command)
    {
      List<string[]> lines = new List<string[]>();
      this.Value(lines, command);
      Documents documents = new Documents();
      Document document = null;
      Record record = null;
      foreach (string[] line in lines)
      {
        switch (line[0])
        {
          case "H":
            document = new Document();
            document.SetDocument(line[1]);
            documents.Add(document);
            record = null;
            break;
          case "U":
            if (record == null)
              document.User = User.Parse(line[1]);
            else
              record.User = User.Parse(line[1]);
            break;
          case "R":
            record = new Record();
            record.SetRecord(line[1]);
            document.Records.Add(record);
            break;
          case "I":
            record.Items = new ItemsCollection();
            record.Items.Add(Item.Parse(line[1]));
            break;
          case "S":
            SN sn = new SN();
            sn.SetSN(line[1]);
            record.SNs.Add(sn);
            break;
        }
      }
      return documents;
    }

    /// <summary>The terminal's type letter: P for Input, V for Issue; other names and letters pass as they are.</summary>
    private static string TypeCode(string type)
    {
      return type == "Input" ? "P" : type == "Issue" ? "V" : type;
    }

    private static string Fix(string text, int length, bool right = false)
    {
      text = text ?? "";
      return (right ? text.PadLeft(length) : text.PadRight(length)).Substring(0, length);
    }

    private static string Number(decimal value, int length)
    {
      return Fix(value.ToString().Replace(BarcDecSepar, CL8000DecSepar), length, true);
    }

    /// <summary>The 79-char header that Document.SetDocument reads.</summary>
    private static string Header(Document document, string type)
    {
      return Fix(document.DocumentId.ToString(), 5, true) + Fix(TypeCode(type), 1) + Fix(document.Text, 32) +
        Number(document.Price, 9) + Number(document.ActualPrice, 9) + Fix(document.CustomerCode, 6) +
        Fix(document.UserCode, 1) + Fix(document.RecordsCount.ToString(), 5, true) + Fix(document.Id, 10) +
        Fix(document.Status.ToString(), 1);
    }

    /// <summary>The 116-char record that Record.SetRecord reads.</summary>
    private static string RecordLine(Record record)
    {
      return Fix(record.BarCode, 64, true) + Number(record.Quantity, 6) + Number(record.ActualQuantity, 6) +
        Number(record.Price, 7) + Fix(record.Name, 28) + Fix(record.Place, 4) + Fix(record.UserCode, 1);
    }

    public void PortClose()
    {
      if (this.port.IsOpen)
        this.port.Close();
    }

    public bool Login()
    {
      return this.Send(null, "LOGIN").StartsWith("OK");
    }

    public void Logout()
    {
      this.Value("LOGOUT");
      this.PortClose();
    }

    public void Restart()
    {
      this.Value("RESTART");
      this.PortClose();
    }

    public string GetID()
    {
      return this.Value("ID");
    }

    public void AddItem(Item item, bool update)
    {
      this.Value("ITEMADD", update ? "1" : "0", item.Send);
    }

    public bool DeleteAllItems()
    {
      return this.Send(null, "ITEMSDEL").StartsWith("OK");
    }

    public void AddUser(User user)
    {
      this.Value("USERADD", user.GetString());
    }

    public bool DeleteAllUsers()
    {
      return this.Send(null, "USERSDEL").StartsWith("OK");
    }

    public int GetCountDocuments(string type)
    {
      return int.Parse(this.Value("DOCCOUNT", TypeCode(type)));
    }

    public Documents GetDocumentsList(string type)
    {
      return this.ReadDocuments("DOCLIST", TypeCode(type));
    }

    public Documents GetAllDocuments(string type)
    {
      return this.ReadDocuments("DOCALL", TypeCode(type));
    }

    /// <param name="mode">1: id is the document's Id, 0: the terminal's document number</param>
    public Document GetDocument(string id, int mode, int recordsCount)
    {
      return this.ReadDocuments("DOC", mode.ToString(), id)[0];
    }

    public Document GetFullDocument(string id, int mode, int recordsCount)
    {
      return this.ReadDocuments("DOCFULL", mode.ToString(), id)[0];
    }

    public void DeleteDocument(string id, int mode)
    {
      this.Value("DOCDEL", mode.ToString(), id);
    }

    public void DeleteAllDocuments(string type)
    {
      this.Value("DOCSDEL", TypeCode(type));
    }

    /// <summary>Adds the header; returns the terminal's document number, or 0 with the refusal in document.Error.</summary>
    public int AddDocument(Document document)
    {
      string answer = this.Send(null, "DOCADD", Header(document, document.Type));
      if (answer.StartsWith("OK"))
        return int.Parse(answer.Substring(3));
      document.Error = answer.Substring(answer.IndexOf('\t') + 1);
      return 0;
    }

    /// <summary>Sends the document's records, each followed by its serial numbers.</summary>
    public void AddRecords(Document document, int progValue)
    {
      Progress.ProgressSet(document.Records.Count, string.Format("Plním položky dokladu ({0})...", progValue));
      int value = 0;
      foreach (Record record in document.Records)
      {
        this.Value("DOCREC", document.DocumentId.ToString(), RecordLine(record));
        foreach (SN sn in record.SNs)
          this.Value("DOCSN", document.DocumentId.ToString(), Fix(sn.SerialNo, 64));
        Progress.ProgressValue = ++value;
      }
    }

    public void RefreshDocumentHeader(Document document, string type)
    {
      this.Value("DOCSET", Header(document, type));
    }
  }
}
