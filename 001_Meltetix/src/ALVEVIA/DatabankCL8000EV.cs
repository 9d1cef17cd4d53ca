/*
 * Implements the IDatabank operations for a handheld databank reached over a serial port,
 * translating between BarcObjectModel interfaces and the ALVEVIACommunicator's own Item, User,
 * Record and Document types. Login checks a pending CloseRequest, verifies the device serial
 * number, and caches success in the login flag for the rest of the session. Batch operations walk
 * their input and record per-entry failures on ErrorObject properties or error documents instead
 * of aborting. After the first TimeoutException they stop sending to the device for the remaining
 * entries. Progress goes both through the injected ProgessBar and through the static Progress
 * helper. Dispose ends the session by restarting the device after user changes, or by logging out
 * otherwise.
 */
namespace ALVEVIA
{
  using System;
  using System.IO;
  using System.Runtime.InteropServices;
  using BarcObjectModel;
  using static Ixneren.Tools.Windows.Forms.InnerProgress2;

  /// <summary>
  /// Adapter between the BarcObjectModel databank interface and the ALVEVIACommunicator serial
  /// link. Public operations call Login first, and most of them close the port in a finally block
  /// when they finish.
  /// </summary>
  [ComVisible(false)]
  public class DatabankCL8000EV : IDatabank
  {
    //********************************      VARIABLES      ********************************

    private ALVEVIACommunicator cl8000EV;
    /// <summary>
    /// Expected device serial number; when null or empty, Login skips the serial check entirely.
    /// </summary>
    private string databankSerialNumber;
    /// <summary>
    /// Receives ProgressSet, ProgressValue and ProgressReset, and is handed to
    /// Documents.ConvertToModel; the wrappers below dereference it without a null check, so it must
    /// be assigned before those operations run.
    /// </summary>
    private IProgessBar progessBar;
    /// <summary>
    /// Factory for every BarcObjectModel result and error object built here; it must be set before
    /// any data operation.
    /// </summary>
    private IObjectCreator objectCreator;
    /// <summary>
    /// Set once users have been added or deleted; Dispose then restarts the device instead of
    /// logging out, and clears it.
    /// </summary>
    private bool wasExportUsers = false;
    /// <summary>
    /// Caches a successful Login so later calls skip the handshake; only the serial-mismatch path
    /// in Login and the restart path in Dispose set it back to false.
    /// </summary>
    private bool login = false;
    /// <summary>
    /// Cancellation flag read by CheckCloseRequest; it stays set until the CloseRequest setter
    /// changes it, and meanwhile every Login throws.
    /// </summary>
    private bool closeRequest = false;

    //********************************      CONSTRUCTOR      ********************************

    public DatabankCL8000EV(int port, int baudRate, string databankSerialNumber)
    {
      this.Cl8000EV = new ALVEVIACommunicator(port, baudRate);
      // Stored untrimmed; Login trims it only for the comparison, while the mismatch message shows
      // it as stored.
      this.DatabankSerialNumber = databankSerialNumber;
    }

    //********************************      PROPERTIES      ********************************

    public ALVEVIACommunicator Cl8000EV
    {
      get {  return this.cl8000EV;  }
      set { this.cl8000EV = value; }
    }

    public string DatabankSerialNumber
    {
      get {  return this.databankSerialNumber;  }
      set { this.databankSerialNumber = value; }
    }

    public IProgessBar ProgessBar
    {
      get {  return this.progessBar;  }
      set { this.progessBar = value; }
    }

    /// <summary>
    /// Instance progress wrappers over ProgessBar; ExportItems and the inner-progress calls in
    /// ImportRecords and AddDocuments use the static Progress helper instead.
    /// </summary>
    public void ProgressSet(int maximum, string text)
    {
      this.ProgessBar.ProgressSet(maximum, text);
    }

    public int ProgressValue
    {
      set {  this.ProgessBar.ProgressValue = value;  }
    }

    public void ProgressReset()
    {
      this.ProgessBar.ProgressReset();
    }

    /// <summary>
    /// Fixed display text, independent of anything the connected device reports.
    /// </summary>
    public string DeviceType
    {
      get {  return "CipherLab 8000L, rozšírená verzia";  }
    }

    public bool CloseRequest
    {
      get {  return this.closeRequest;  }
      set { this.closeRequest = value; }
    }

    public IObjectCreator ObjectCreator
    {
      get {  return this.objectCreator;   }
      set { this.objectCreator = value; }
    }

    /// <summary>
    /// Whitelist of supported operations; any OperationType value not listed here reports false.
    /// </summary>
    public bool CanOperation(OperationType operationType)
    {
      switch (operationType)
      {
        case OperationType.ExportItems:
          return true;
        case OperationType.DeleteAllItems:
          return true;
        case OperationType.ImportRecords:
          return true;
        case OperationType.GetCountRecords:
          return true;
        case OperationType.ExportUsers:
          return true;
        case OperationType.DeleteAllUsers:
          return true;
        case OperationType.GetCountDocuments:
          return true;
        case OperationType.GetDocumentsList:
          return true;
        case OperationType.GetAllDocuments:
          return true;
        case OperationType.GetDocuments:
          return true;
        case OperationType.GetFullDocuments:
          return true;
        case OperationType.DeleteDocuments:
          return true;
        case OperationType.AddDocuments:
          return true;
        case OperationType.DeleteAllDocuments:
          return true;
      }
      return false;
    }

    //********************************      PRIVATE      ********************************

    private void CheckCloseRequest()
    {
      // Called between the steps of each batch loop. Its OperationCanceledException propagates
      // only where the call sits outside a try; elsewhere the surrounding catch turns it into a
      // per-entry error.
      if (this.closeRequest)
        throw new OperationCanceledException("Akcia prerušená užívateľom.");
    }

    private void Login()
    {
      // Separates the serial-mismatch error, rethrown with its message alone, from transport or
      // refusal errors, which are wrapped with a not-ready prefix and keep the inner exception.
      bool transmissionExc = true;

      // Cancellation is checked before the cached flag, so a set CloseRequest fails even an
      // already logged-in session.
      this.CheckCloseRequest();
      if (this.login)
        return;

      try
      {
        if (this.cl8000EV.Login() == true)
        {
          // Example: a configured ' 1234 ' matches a device reporting '1234', because only the
          // configured side is trimmed; a device reporting ' 1234' would not match.
          if (this.DatabankSerialNumber != null && this.DatabankSerialNumber != "")
          {
            string deviceSerialNumber = this.cl8000EV.GetID();
            if (deviceSerialNumber != this.DatabankSerialNumber.Trim())
            {
              // The device is logged out and the flag cleared before throwing, so a wrong device
              // is not left in a session.
              this.cl8000EV.Logout();
              this.login = false;
              transmissionExc = false;
              throw new Exception(
                "Nie je pripojené zariadenie so správnym sériovým číslom.\n\tSériové číslo pripojeného zariadenia: " + deviceSerialNumber + 
                "\n\tSériové číslo očakávaného zariadenia: " + this.DatabankSerialNumber);
            }
          }
          this.login = true;
          return;
        }
        // A false from cl8000EV.Login reaches the catch below with transmissionExc still true, so
        // it is reported wrapped as not ready.
        throw new Exception("Zariadenie nepovolilo prihlásenie.");
      }
      catch (Exception exc)
      {
        // Only the mismatch path clears transmissionExc; its exception is replaced by a fresh one
        // carrying just the message, without the inner exception.
        if (!transmissionExc)
          throw new Exception(exc.Message);
        throw new Exception("Zariadenie nie je prichystané na komunikáciu (" + exc.Message + ").", exc);
      }
    }

    //********************************      PUBLIC      ********************************

    public IItems ExportItems(IItems items, bool update)
    {
      // Login runs before the try, so a login failure propagates without reaching the PortClose in
      // the finally.
      this.Login();
      try
      {
        // Collects clones for individual barcodes that failed. They are appended to the input
        // collection at the end, so the returned collection can be larger than the one passed in.
        IItems itemsError = this.ObjectCreator.CreateItems();
        Progress.ProgressSet(items.Count, string.Format("Plnenie poloziek  ({0})...",  items.Count));
        int progValue = 0;
        Exception closeExc = null;
        // Each barcode of an item is sent as its own device Item sharing the item's quantity,
        // price, name and text; an item with barcodes A and B adds two device entries.
        foreach (IItem item in items)
        {
          try
          {
            this.CheckCloseRequest(); //kontrola prerusenia uzivatelom

            Progress.ProgressValue = ++progValue;
            Progress.ProgressText = "Plním položky " + progValue;
            // This throw is caught by the outer catch below and recorded on the item itself rather
            // than on a clone.
            if (item.BarCodesObject == null)
              throw new Exception(string.Format("Položka '{0}' nemá vyplnený čiarový kód, preto do databanky nebola poslaná.", item.Name));
          
            foreach (IBarCode barCode in item.BarCodesObject)
            {
              try
              {
                this.CheckCloseRequest(); //kontrola prerusenia uzivatelom

                // After a timeout the remaining barcodes are not sent; their items only get the
                // stored timeout as their error.
                if (closeExc == null)
                {
                  // Codes must be 1 to 64 characters: a 64-character code passes, while a
                  // 65-character one falls into the per-barcode catch.
                  if (barCode.Code == null || barCode.Code.Length == 0)
                  {
                    throw new Exception(string.Format("Čiarový kód položky '{0}' s Id '{1}' má nulovú dĺžku.", item.Name, item.Id));
                  }
                  else if (barCode.Code.Length > 64)
                  {
                    throw new Exception(string.Format("Čiarový kód '{0}' položky '{1}' s Id '{2}' nesmie mať dĺžku vačšiu ako 64 znakov.", barCode.Code, item.Name, item.Id));
                  }
                  // The status is reduced to the first character of its integer text: status 2
                  // gives '2', but status 12 gives '1'.
                  Item cl8000item = new Item(barCode.Code, item.Quantity, item.Price, item.Name, item.Text, ((int) item.Status).ToString()[0]);
                  this.cl8000EV.AddItem(cl8000item, update);              
                }
                else
                {
                  item.ErrorObject = this.objectCreator.CreateError(closeExc);
                }
              }              
              catch (TimeoutException closeEx)
              {
                // The first timeout is remembered so later iterations stop sending; here the item
                // itself, not a clone, carries the error.
                closeExc = closeEx;                
                  item.ErrorObject = this.objectCreator.CreateError(closeEx);
              }  
              catch (Exception exc)
              {
                // Other failures, including a cancellation raised inside this loop, produce a
                // clone holding only the failing barcode and the loop continues. The original item
                // keeps its full barcode list, and the caller can see which code failed.
                IItem errItem = item.Clone() as IItem;
                errItem.BarCodesObject = this.ObjectCreator.CreateBarCodes();
                // The barcode is copied only when it has a code; a zero-length code yields a clone
                // with an empty barcode list.
                if (barCode != null && !string.IsNullOrEmpty(barCode.Code))
                  errItem.BarCodesObject.Add(this.ObjectCreator.CreateBarCode(barCode.Code));
                errItem.ErrorObject = this.ObjectCreator.CreateError(exc);
                itemsError.Add(errItem);                
              } 
            }       
          }
          catch (TimeoutException closeEx)
          {
            closeExc = closeEx;
            item.ErrorObject = this.objectCreator.CreateError(closeEx);
          }             
          catch (Exception exc)
          {
            item.ErrorObject = this.objectCreator.CreateError(exc);
          }      
        }
        // Appending after the loop avoids changing items while it is still being enumerated.
        foreach (IItem item in itemsError)
        {          
            items.Add(item);          
        }
      }
      finally
      {
        // The port is closed even when an exception escapes; the ProgressReset below runs only on
        // normal completion.
        this.cl8000EV.PortClose();
      }
      this.ProgressReset();
      return items;
    }

    public void DeleteAllItems()
    {
      this.Login();
      // A false result from the device becomes an exception; no PortClose follows in this method.
      if (!this.cl8000EV.DeleteAllItems())
        throw new Exception("Nepodarilo sa vymazať všetky položky v databanke.");
    }
    
    public IRecords ImportRecords()
    {
      this.Login();
      this.ProgressSet(100, "Načítanie položiek...");

      IRecords returnValue = this.ObjectCreator.CreateRecords();
      // Only the first 'P' document in the device list is read, and its records become the result;
      // any further documents are ignored.
      Documents documentList = this.cl8000EV.GetDocumentsList("P");
      if (documentList.Count == 0)
        return returnValue;

      // The outer maximum is 1 because exactly one document is fetched.
      this.ProgressSet(1, string.Format("Načítanie položiek ({0})...", documentList[0].RecordsCount));

      Progress.InnerProgressStart(0, 1, string.Format("Načítanie položiek ({0})", documentList[0].RecordsCount));
      Progress.ProgressSet(documentList[0].RecordsCount, string.Format("Načítanie dokladu..."));
      // Mode 0 fetches by the device's numeric DocumentId, matching GetDocumentPriv, which passes
      // 0 with DocumentId and 1 with Id.
      Document doc = this.cl8000EV.GetFullDocument(documentList[0].DocumentId.ToString(), 0, documentList[0].RecordsCount);
      Progress.InnerProgressStop();
      // The device reports a failure in doc.Error rather than by throwing, so it is turned into an
      // exception here.
      if (doc.Error.Length > 0)
      {
        Exception exc = new Exception(doc.Error);
        throw exc;
      }

      if (doc.Records.Count == 0)
        return returnValue;

      Progress.ProgressText = "Príprava položiek...";
      returnValue = Records.ConvertToModel(doc.Records, this.ObjectCreator);

      Progress.ProgressText = "Záloha položiek...";
      // Subscribers to Backup receive the converted records before they are returned; with no
      // subscriber this step is skipped.
      if (this.Backup != null)
        this.Backup(returnValue);
      this.ProgressReset();

      return returnValue;
    }

    public int GetCountRecords()
    {
      this.Login();
      Documents documentList = this.cl8000EV.GetDocumentsList("P");
      if (documentList.Count == 0)
        return 0;

      // Counts only the records of the first 'P' document, consistent with what ImportRecords
      // reads.
      return documentList[0].RecordsCount;
    }

    public IUsers ExportUsers(IUsers users)
    {
      this.Login();

      // Once a timeout is stored, later users are neither sent nor given an error, so they come
      // back unchanged.
      Exception closeExc = null;

      this.ProgressSet(users.Count, "Načítanie užívateľov...");
      int value = 0;
      foreach (IUser user in users)
      {
        // Progress advances before validation, so skipped and failed users still count as steps.
        this.ProgressValue = ++value;
        try
        {
          this.CheckCloseRequest(); //kontrola prerusenia uzivatelom

          if (closeExc == null)
          {
            // Validation errors are written to the user without throwing; a null UserCode or
            // Password throws on Length and is caught below as that user's error.
            if (user.UserCode.Length == 0)
            {
              user.ErrorObject = this.objectCreator.CreateError();
              user.ErrorObject.Text = string.Format("Kód užívateľa '{0}' má nulovú dĺžku.", user.Name);
            }
            else if (user.Password.Length == 0)
            {
              user.ErrorObject = this.objectCreator.CreateError();
              user.ErrorObject.Text = string.Format("PIN užívateľa '{0}' má nulovú dĺžku.", user.Name);
            }
            else if (user.Password.Length > 4)
            {
              user.ErrorObject = this.objectCreator.CreateError();
              user.ErrorObject.Text = string.Format("PIN užívateľa '{0}' nesmie mať dĺžku väčšiu ako 4 znaky.", user.Name);
            }
            else
            {
              // Only the first character of UserCode is sent: code 'AB' becomes 'A'. Passwords
              // reaching this point have 1 to 4 characters.
              User cl8000user = new User(user.UserCode[0].ToString(), user.Name, user.Password);
              // The flag is set before AddUser, so Dispose restarts the device even if this call
              // fails.
              this.wasExportUsers = true;
              this.cl8000EV.AddUser(cl8000user);
            }
          }
        }      
        catch (TimeoutException closeEx) 
        {
          closeExc = closeEx;
          user.ErrorObject = this.objectCreator.CreateError(closeEx);
        }      
        catch (Exception exc)
        { 
         user.ErrorObject = this.objectCreator.CreateError(exc);
        }    
      }
      this.ProgressReset();
      return users;
    }

    public void DeleteAllUsers()
    {
      this.Login();
      if (!this.cl8000EV.DeleteAllUsers())
        throw new Exception("Nepodarilo sa vymazať všetkých užívateľov v databanke.");
      // Deleting users also calls for a restart on Dispose, so the same flag is set; it is reached
      // only when the deletion succeeded.
      this.wasExportUsers = true;
    }

    public void Dispose()
    {      
      if (this.cl8000EV != null)
      {
        // The restart path also clears login, so a later operation logs in again; the logout path
        // leaves the flag unchanged.
        if (this.wasExportUsers) //ak sa exportovali uzivatelia, zariadenie sa restartuje
        {
          this.wasExportUsers = false;
          this.login = false;
          this.cl8000EV.Restart();
        }
        else
          this.cl8000EV.Logout();
      }        
    }

    public bool TestCommunication()
    {
      // Success is signalled by Login not throwing; the result is never false.
      this.Login();
      return true;
    }

    //*************************************************************************
    //                             DOKLADY
    //*************************************************************************

    public event BackupHandler Backup;

    public int GetCountDocuments(DocumentType documentType)
    {
      this.Login();
      int count = 0;
      try
      {
        // DocumentType.None maps to the empty filter string; any other type is passed by its enum
        // name.
        if (documentType == DocumentType.None)
          count = this.cl8000EV.GetCountDocuments(""); 
        else 
          count = this.cl8000EV.GetCountDocuments(documentType.ToString());
      }
      finally
      {
        this.cl8000EV.PortClose();
      }
      return count;
    }

  	public IDocuments GetDocumentsList(DocumentType documentType)
    {
      this.Login();

      IDocuments returnValue = this.ObjectCreator.CreateDocumets();
      
      try
      {       
        Documents documentList = null;
        
        // None is mapped to the empty filter, as for the list below.
        this.ProgressSet(this.cl8000EV.GetCountDocuments(documentType == DocumentType.None ? "" : documentType.ToString()), "Načítanie dokladov...");

        if (documentType == DocumentType.None)
          documentList = this.cl8000EV.GetDocumentsList("");
        else 
          documentList = this.cl8000EV.GetDocumentsList(documentType.ToString());

        // Conversion reports through ProgessBar; the finally resets progress and closes the port
        // whether or not it succeeds.
        returnValue = Documents.ConvertToModel(documentList, this.ObjectCreator, this.ProgessBar);
      }
      finally
      {
        this.ProgressReset();
        this.cl8000EV.PortClose();
      }
      return returnValue;
    }

    public IDocuments GetAllDocuments(DocumentType documentType)
    {
      this.Login();

      IDocuments returnValue = this.ObjectCreator.CreateDocumets();

      try
      {      
      
        // The bar is set three times: a placeholder of 100 until the count is known, then the
        // device count, then the number of documents actually returned, for the conversion phase.
        this.ProgressSet(100, "Načítanie dokladov...");

        Documents documentList = null;
        int count = 0;
        if (documentType == DocumentType.None)
          count = this.cl8000EV.GetCountDocuments("");
        else
          count = this.cl8000EV.GetCountDocuments(documentType.ToString());

        this.ProgressSet(count, string.Format("Načítanie dokladov ({0})...", count));

        if (documentType == DocumentType.None)
          documentList = this.cl8000EV.GetAllDocuments("");
        else
          documentList = this.cl8000EV.GetAllDocuments(documentType.ToString());

        this.ProgressSet(documentList.Count, "Konverzia dokladov...");

        returnValue = Documents.ConvertToModel(documentList, this.ObjectCreator, this.ProgessBar);
      }
      finally
      {
        this.ProgressReset();
        this.cl8000EV.PortClose();
      }
      return returnValue;
    }


    #region Get File(s) from Database

    public IDocuments GetDocuments(IDocuments documents)
    {
      return this.GetDocumentPriv(documents, 0);
    }

    public IDocuments GetFullDocuments(IDocuments documents)
    {
      return this.GetDocumentPriv(documents, 1);
    }

    /// <summary>
    /// Shared by GetDocuments (type 0, device GetDocument) and GetFullDocuments (type 1,
    /// GetFullDocument). Each requested document yields at most one device Document, either fetched
    /// or carrying only an Error, and the list is converted in one pass at the end.
    /// </summary>
    private IDocuments GetDocumentPriv(IDocuments documents, int type)
    {
      IDocuments returnValue = this.ObjectCreator.CreateDocumets();

      // Null or empty input returns an empty collection without logging in or touching the port.
      if (documents != null && documents.Count > 0)
      {
        this.Login();

        try
        {
          this.ProgressSet(documents.Count, "Načítanie dokladov...");
          Documents documentListAll = new Documents();

          Exception closeExc = null;
          int progValue = 0;
          foreach (IDocument doc in documents)
          {
            // This check sits outside the inner try, so cancellation aborts the whole batch; the
            // finally still resets progress and closes the port.
            this.CheckCloseRequest(); //kontrola prerusenia uzivatelom

            this.ProgressValue = ++progValue;
            Document document = new Document();
            try
            {
              if (closeExc == null)
              {
                // Id is preferred over DocumentId, and the second argument tells the device which
                // one is meant: 1 for Id, 0 for the numeric DocumentId.
                if (doc != null && ((doc.Id != null && doc.Id.Length > 0) || (doc.DocumentId != null && doc.DocumentId.Length > 0)))
                {
                  // Only Input documents can be read; any other type produces an error document
                  // naming the required type.
                  if (doc.DocumentType == DocumentType.Input)
                  {
                    if (type == 0)
                    {
                      if (doc.Id != null && doc.Id.Length > 0)
                        documentListAll.Add(this.cl8000EV.GetDocument(doc.Id, 1, doc.RecordsCount));
                      else
                        documentListAll.Add(this.cl8000EV.GetDocument(doc.DocumentId, 0, doc.RecordsCount));
                    }
                    else
                    {
                      if (doc.Id != null && doc.Id.Length > 0)
                        documentListAll.Add(this.cl8000EV.GetFullDocument(doc.Id, 1, doc.RecordsCount));
                      else
                        documentListAll.Add(this.cl8000EV.GetFullDocument(doc.DocumentId, 0, doc.RecordsCount));
                    }
                  }
                  else
                  {
                    if (doc.Text != null)
                    {
                      document.Error = string.Format("Doklad '{0}' nemá definovaný typ dokladu. Požadovaný typ: 'P'.", doc.Text);
                      documentListAll.Add(document);
                    }
                    else
                    {
                      document.Error = string.Format("Doklad s Id '{0}' nemá definovaný typ dokladu. Požadovaný typ: 'P'.", doc.Id);
                      documentListAll.Add(document);
                    }
                  }
                }
                else
                {
                  // Without any id, an error document is added only if Text is set; a document
                  // with neither id nor Text contributes nothing, so the result can be shorter
                  // than the input.
                  if (doc.Text != null)
                  {
                    document.Error = string.Format("Doklad '{0}' neobsahuje Id.", doc.Text);
                    documentListAll.Add(document);
                  }
                }
              }
              else
              {
                // After a timeout, each remaining document becomes an error document carrying the
                // timeout message.
                document.Error = closeExc.Message;
                documentListAll.Add(document);
              }
            }
            catch (TimeoutException closeEx)
            {
              closeExc = closeEx;
              document.Error = closeEx.Message;
              documentListAll.Add(document);
            }
            catch (Exception exc)
            {
              document.Error = exc.Message;
              documentListAll.Add(document);
            }
          }
          this.ProgressSet(documentListAll.Count, "Konverzia dokladov...");
          returnValue = Documents.ConvertToModel(documentListAll, this.ObjectCreator, this.ProgessBar);
        }
        finally
        {
          this.ProgressReset();
          this.cl8000EV.PortClose();
        }
      }
      return returnValue;
    }
    #endregion Get File(s) from Database

    public void DeleteAllDocuments(DocumentType documentType)
    {
      this.Login();

      // Same None-to-empty-filter mapping as GetCountDocuments.
      if (documentType == DocumentType.None)
        this.cl8000EV.DeleteAllDocuments("");
      else
        this.cl8000EV.DeleteAllDocuments(documentType.ToString());
    }

    /// <summary>
    /// Errors are written onto the passed documents themselves and the same collection is returned,
    /// unlike GetDocumentPriv, which builds new objects.
    /// </summary>
    public IDocuments DeleteDocuments(IDocuments documents)
    {
      // Login happens only for non-empty input; otherwise the collection is returned untouched.
      if (documents != null && documents.Count > 0)
      {
        this.Login();

        try
        {
          this.ProgressSet(documents.Count, "Vymazávanie dokladov...");

          Exception closeExc = null;
          int progValue = 0;
          foreach (IDocument doc in documents)
          {
            // Outside the try, so cancellation stops the remaining deletions and propagates once
            // the finally has run.
            this.CheckCloseRequest(); //kontrola prerusenia uzivatelom

            this.ProgressValue = ++progValue;
            // A null entry has nothing to delete and nowhere to keep an error.
            if (doc == null) continue;
            Document document = new Document();
            try
            {
              if (closeExc == null)
              {
                if (doc != null && ((doc.Id != null && doc.Id.Length > 0) || (doc.DocumentId != null && doc.DocumentId.Length > 0)))
                {
                  if (doc.DocumentType == DocumentType.Input)
                  {
                    // Id with flag 1, or DocumentId with flag 0, as in GetDocumentPriv.
                    if (doc.Id != null && doc.Id.Length > 0)
                      this.cl8000EV.DeleteDocument(doc.Id, 1);
                    else
                      this.cl8000EV.DeleteDocument(doc.DocumentId, 0);
                  }
                  else
                  {
                    if (doc.Text != null)
                    {
                      doc.ErrorObject = this.ObjectCreator.CreateError();
                      doc.ErrorObject.Text = string.Format("Doklad '{0}' nemá definovaný typ dokladu. Požadovaný typ: 'P'.", doc.Text);
                    }
                    else
                    {
                      doc.ErrorObject = this.ObjectCreator.CreateError();
                      doc.ErrorObject.Text = string.Format("Doklad s Id '{0}' nemá definovaný typ dokladu. Požadovaný typ: 'P'.", doc.Id);
                    }
                  }
                }
                else
                {
                  if (doc.Text != null)
                  {
                    doc.ErrorObject = this.ObjectCreator.CreateError();
                    doc.ErrorObject.Text = string.Format("Doklad '{0}' neobsahuje Id.", doc.Text);
                  }
                }
              }
              else
              {
                // Documents after a timeout are not sent to the device; they carry the timeout
                // message instead.
                doc.ErrorObject = this.ObjectCreator.CreateError();
                doc.ErrorObject.Text = closeExc.Message;
              }
              
            }
            catch (TimeoutException closeEx)
            {
              closeExc = closeEx;
              doc.ErrorObject = this.ObjectCreator.CreateError(closeEx);
            }
            catch (Exception exc)
            {
              doc.ErrorObject = this.ObjectCreator.CreateError(exc);
            }
          }
        }
        finally
        {
          this.ProgressReset();
          this.cl8000EV.PortClose();
        }
      }
      return documents;
    }

    /// <summary>
    /// Prida doklady v databanke
    /// </summary>
    /// <param name="documents">Doklady ktore sa budu pridavat v databanke</param>
    /// <returns>Doklady s vyznacenymi chybami pridavania</returns>
    public IDocuments AddDocuments(IDocuments documents, bool update)
    {
      //flowOfWork:
      //1. lognut
      //Pre kazdy doklad
      // 2. vytvori doklad
      // 3. pridat hlavicku
      // 4. do doklada pridat polozky
      // 5. k dokladu pridat zoznam zaznamov (aj sN)
      // 6. hotovo, ak ano, ok, ak nie, info o neplnom pridani + chybove info

      this.Login();
      // Login runs before this check, so even an empty call logs in, but only non-empty input
      // reaches the finally that closes the port.
      if (documents != null && documents.Count > 0)
      {
        try
        {
          this.ProgressSet(100, "Plnenie...");
          // One step per document plus one for the item export at the end; the first call with 100
          // is overwritten at once.
          this.ProgressSet(documents.Count + 1, string.Format("Plnenie dokladov ({0})...", documents.Count));
          Documents documentListAll = new Documents();

          Exception closeExc = null;
          // Gathers the ItemObject of each accepted record so those items can be sent to the
          // device in a single ExportItems pass after all documents.
          IItems itemsWithoutId = this.ObjectCreator.CreateItems();
          int progValue = 0;
          
          Documents documentListFromDatabaseForUpdate = null;
          // In update mode the device's Input documents are listed once, up front, and matched by
          // Id below; the list is not refreshed as documents are deleted or added.
          if (update == true)
            documentListFromDatabaseForUpdate = this.cl8000EV.GetDocumentsList(DocumentType.Input.ToString());

          foreach (IDocument doc in documents)
          {
            this.CheckCloseRequest(); //kontrola prerusenia uzivatelom

            try
            {
              this.ProgressValue = ++progValue;
              if (closeExc == null)
              {
                // Unlike the read and delete paths, only Id is accepted here; a document with just
                // a DocumentId is treated as having no id.
                if (doc != null && doc.Id != null && doc.Id.Length > 0)
                {
                  Document document = new Document();

                  if (doc.DocumentType == DocumentType.Input)
                  {
                    int documentID = 0;
                    if (update == true)
                    {
                      bool wasChanged = false;
                      foreach (Document documentFromDatabase in documentListFromDatabaseForUpdate)
                      {
                        // Only the first matching Id counts. If that device document has Status 2,
                        // it is left untouched and the incoming one is rejected; with any other
                        // status it is deleted by Id and then replaced.
                        if (documentFromDatabase.Id != null && documentFromDatabase.Id == doc.Id)
                        {
                          if (documentFromDatabase.Status == 2)
                            wasChanged = true;
                          else
                            this.cl8000EV.DeleteDocument(doc.Id, 1);
                          break;
                        }
                      }
                      if (wasChanged == true)
                      {
                        doc.ErrorObject = this.ObjectCreator.CreateError();
                        if (doc.Text != null)
                          doc.ErrorObject.Text = string.Format("Doklad '{0}' č. {1} sa už v databanke nachádza a boli v ňom urobené zmeny.", doc.Text, doc.Id);
                        else
                          doc.ErrorObject.Text = string.Format("Doklad č. {0} sa už v databanke nachádza a boli v ňom urobené zmeny.", doc.Id);
                        // Skips to the next document with the error set; nothing is sent for this
                        // one.
                        continue;
                      }
                    }                   
                    document.ActualPrice = doc.ActualPrice;
                    document.RecordsCount = doc.RecordsCount;
                    document.CustomerCode = doc.CustomerObject != null && doc.CustomerObject.CustomerCode != null ? doc.CustomerObject.CustomerCode : "";
                    document.Id = doc.Id;
                    document.Price = doc.Price;
                    document.Status = (int)doc.Status;
                    document.Text = doc.Text == null ? "" : doc.Text;
                    // The header is always added with type '@'; RefreshDocumentHeader below is
                    // given the real type.
                    document.Type = "@";
                    document.UserCode = doc.UserObject != null && doc.UserObject.UserCode != null ? doc.UserObject.UserCode : "";

                    // AddDocument returns the device's internal number, or 0 on failure, in which
                    // case document.Error may hold the reason.
                    documentID = this.cl8000EV.AddDocument(document);
                    if (documentID == 0)
                    {
                      if (document.Error != null && document.Error.Length > 0)
                      {
                        doc.ErrorObject = this.ObjectCreator.CreateError();
                        doc.ErrorObject.Text = document.Error;
                      }
                      else
                      {
                        doc.ErrorObject = this.ObjectCreator.CreateError();
                        doc.ErrorObject.Text = string.Format("Dokladu '{0}' č. {1} sa nepodarilo prideliť interné číslo v databanke.", doc.Text == null ? "" : doc.Text, doc.Id);
                      }
                      continue;
                    }

                    document.DocumentId = documentID;
                    // A document without records keeps only its header; AddRecords and
                    // RefreshDocumentHeader run only when records exist.
                    if (doc.RecordsObject != null && doc.RecordsObject.Count > 0)
                    {
                      foreach (IRecord record in doc.RecordsObject)
                      {
                        // Inside the try, a cancellation here becomes this document's error; the
                        // check at the start of the next document, outside the try, then aborts
                        // the batch.
                        this.CheckCloseRequest(); //kontrola prerusenia uzivatelom

                        // Records without a barcode object or code are flagged; codes must be 1 to
                        // 64 characters to be sent.
                        if (record.BarCodeObject != null && record.BarCodeObject.Code != null)
                        {
                          if (record.BarCodeObject.Code.Length == 0)
                          {
                            record.ErrorObject = this.ObjectCreator.CreateError();
                            if (record.Name != null)
                              record.ErrorObject.Text = string.Format("Položka '{0}' dokladu s Id '{1}' obsahuje nulový čiarový kód.", record.Name, doc.Id);
                            else
                              record.ErrorObject.Text = string.Format("Položka dokladu s Id '{0}' obsahuje nulový čiarový kód.", doc.Id);
                          }
                          else if (record.BarCodeObject.Code.Length > 64)
                          {
                            record.ErrorObject = this.ObjectCreator.CreateError();
                            if (record.Name != null)
                              record.ErrorObject.Text = string.Format("Položka '{0}' dokladu s Id '{1}' obsahuje položku s čiarovým kódom dlhším ako 64 znakov: '{2}'.",
                                record.Name, doc.Id, record.BarCodeObject.Code);
                          }
                          else //vsetko v poriadku, prida sa zaznam
                          {
                            Record cl8000Record = new Record();
                            cl8000Record.ActualQuantity = record.ActualQuantity;
                            cl8000Record.BarCode = record.BarCodeObject.Code;
                            cl8000Record.Name = record.Name != null ? record.Name : "";
                            cl8000Record.Place = record.Place != null ? record.Place : "";
                            cl8000Record.Price = record.Price;
                            cl8000Record.ReqSNs = record.ReqSNs;
                            cl8000Record.Quantity = record.Quantity;
                            cl8000Record.UserCode = record.UserObject != null && record.UserObject.UserCode != null ? record.UserObject.UserCode : "";
                            // The record's own serial numbers are checked and copied into SNs.
                            if (record.SerialNumbersObject != null && record.SerialNumbersObject.Count > 0)
                            {
                              foreach (ISerialNumber serial in record.SerialNumbersObject)
                              {
                                this.CheckCloseRequest(); //kontrola prerusenia uzivatelom

                                // Null entries and null serial numbers are skipped without an
                                // error; the rest must be 1 to 64 characters long.
                                if (serial != null && serial.SerialNo != null)
                                {
                                  if (serial.SerialNo.Length == 0)
                                  {
                                    serial.ErrorObject = this.ObjectCreator.CreateError();
                                    serial.ErrorObject.Text = string.Format("Sériové číslo položky s čiarovým kódom '{0}' má nulovú dĺžku.", record.BarCodeObject.Code);
                                  }
                                  else if (serial.SerialNo.Length > 64)
                                  {
                                    serial.ErrorObject = this.ObjectCreator.CreateError();
                                    serial.ErrorObject.Text = string.Format("Sériové číslo položky s čiarovým kódom '{0}' má dĺžku väčšiu ako 64 znakov: '{1}'.", record.BarCodeObject.Code, serial.SerialNo);
                                  }
                                  else
                                  {
                                    SN newSerial = new SN();
                                    newSerial.SerialNo = serial.SerialNo;
                                    cl8000Record.SNs.Add(newSerial);
                                  }
                                }
                              }
                            }
                            // A record is added even if some of its serial numbers were rejected;
                            // it carries only the valid ones.
                            document.Records.Add(cl8000Record);
                            if (record.ItemObject != null)
                            {
                              // An item object referenced by several records is added once per
                              // record.
                              itemsWithoutId.Add(record.ItemObject);
                            }
                          }
                        }
                        else
                        {
                          record.ErrorObject = this.ObjectCreator.CreateError();
                          if (record.Name != null)
                            record.ErrorObject.Text = string.Format("Položka '{0}' dokladu s Id '{1}' neobsahuje čiarový kód.", record.Name, doc.Id);
                          else
                            record.ErrorObject.Text = string.Format("Položka dokladu s Id '{0}' neobsahuje čiarový kód.", doc.Id);
                        }
                      }
                      // The inner progress covers this document's step, from progValue - 1 to
                      // progValue; progValue is also passed to AddRecords.
                      Progress.InnerProgressStart(progValue - 1, progValue, string.Format("Plním položky dokladu ({0})", progValue.ToString()));
                      // Records are sent in one call after all validation; if it throws, the
                      // header added above stays on the device and the catch below records the
                      // error on the document.
                      this.cl8000EV.AddRecords(document, progValue);
                      this.cl8000EV.RefreshDocumentHeader(document, doc.DocumentType.ToString());
                      Progress.InnerProgressStop();
                    }                  
                  }
                  else
                  {
                    if (doc.Text != null)
                    {
                      doc.ErrorObject = this.ObjectCreator.CreateError();
                      doc.ErrorObject.Text =  string.Format("Doklad '{0}' nemá definovaný typ dokladu. Požadovaný typ: 'P'.", doc.Text);
                    }
                    else
                    {
                      doc.ErrorObject = this.ObjectCreator.CreateError();
                      doc.ErrorObject.Text =  string.Format("Doklad s Id '{0}' nemá definovaný typ dokladu. Požadovaný typ: 'P'.", doc.Id);
                    }
                  }
                }
                else
                {
                  if (doc.Text != null)
                  {
                    doc.ErrorObject = this.ObjectCreator.CreateError();
                    doc.ErrorObject.Text =  string.Format("Doklad '{0}' neobsahuje Id.", doc.Text);
                  }
                }
              }
              else
              {
                doc.ErrorObject = this.ObjectCreator.CreateError();
                doc.ErrorObject.Text = closeExc.Message;
              }
            }
            catch (TimeoutException closeEx)
            {
              closeExc = closeEx;
              doc.ErrorObject = this.ObjectCreator.CreateError(closeEx);
            }
            catch (Exception exc)
            {
              doc.ErrorObject = this.ObjectCreator.CreateError(exc);
            }
          }
          // Items are exported only when no timeout occurred. ExportItems reuses the cached login,
          // closes the port in its own finally, and records item-level failures on the item
          // objects; its returned collection, which may include clones for failed barcodes, is
          // discarded.
          if (closeExc == null && itemsWithoutId.Count > 0)
          {
            this.ProgressReset();
            // The export runs within the final extra step, from progValue to progValue + 1.
            Progress.InnerProgressStart(progValue, progValue + 1, string.Format("Plním položky dokladov."));
            this.ExportItems(itemsWithoutId, true);
            Progress.InnerProgressStop();
          }
        }
        finally
        {
          // When items were exported, ExportItems has already closed the port, so PortClose runs a
          // second time here.
          this.ProgressReset();
          this.cl8000EV.PortClose();
        }        
      }
      return documents;
    }
  }
}
