/*
 * Connects the program to a Cipherlab CL8000L by putting the IDatabank operations on top of a
 * CL8000LCommunicator. The device operations call Login before they talk to the device. They
 * report progress through ProgessBar, build result objects through ObjectCreator, and poll
 * CloseRequest between device steps, so both objects must be assigned before any operation runs.
 * Failures for a single item or user are attached to that object and the loop goes on; other
 * failures are traced and rethrown. ExportItems and ImportRecords close the port in a finally
 * block. Dispose restarts the device if users were exported or deleted, and otherwise logs out.
 */
using BarcObjectModel;
using Ixneren.Tools;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CL8000L
{
    [ComVisibleAttribute(false)]
    public class DeviceCL8000L : IDatabank
    {
        /// <summary>
        /// Created by the constructor and replaceable through the CL8000LCommunicator property;
        /// every device call in this class goes through it.
        /// </summary>
        private CL8000LCommunicator cl8000l;
        /// <summary>
        /// Expected device ID. When it is neither null nor empty, Login compares it, trimmed, with
        /// the ID the device reports, and refuses a mismatch.
        /// </summary>
        private string databankSerialNumber;
        /// <summary>
        /// Factory for every BarcObjectModel object this class returns. Exports and imports
        /// dereference it without a null check, so it must be set first.
        /// </summary>
        private IObjectCreator objectCreator;
        private IProgessBar progessBar;
        /// <summary>
        /// Polled by CheckCloseRequest. This class never clears it, so once it is true every later
        /// check throws until the caller resets it.
        /// </summary>
        private bool closeRequest;
        /// <summary>
        /// Set after a user is added or all users are deleted. Dispose then restarts the device
        /// instead of logging out.
        /// </summary>
        private bool wasExportUsers = false;
        /// <summary>
        /// Once true, Login returns at once without contacting the device again, so only the first
        /// operation on an instance logs in.
        /// </summary>
        private bool login = false;

        /// <summary>
        /// Only builds the communicator; login and the serial number check wait for the first
        /// device operation.
        /// </summary>
        public DeviceCL8000L(int portNo, int baudRate, string databankSerialNumber)
        {
            cl8000l = new CL8000LCommunicator(portNo, baudRate);
            this.databankSerialNumber = databankSerialNumber;
        }

        public CL8000LCommunicator CL8000LCommunicator
        {
            get { return cl8000l; }
            set { cl8000l = value; }
        }

        /// <summary>
        /// Zadaný sériovy nomer pocitaca
        /// </summary>
        public string DatabankSerialNumber
        {
            get { return databankSerialNumber; }
            set { databankSerialNumber = value; }
        }

        public IObjectCreator ObjectCreator
        {
            get { return objectCreator; }
            set { objectCreator = value; }
        }

        public IProgessBar ProgessBar
        {
            get { return progessBar; }
            set { progessBar = value; }
        }

        /// <summary>
        /// These three progress members forward to ProgessBar without a null check.
        /// </summary>
        public void ProgressSet(int maximum, string text)
        {
            ProgessBar.ProgressSet(maximum, text);
        }

        public int ProgressValue
        {
            set
            {
                ProgessBar.ProgressValue = value;
            }
        }

        public void ProgressReset()
        {
            ProgessBar.ProgressReset();
        }

        #region IDatabank Members

        /// <summary>
        /// Typ BDT pripojenej k programu
        /// </summary>
        public string DeviceType
        {
            get { return "Cipherlab CL8000L základná verzia"; }
        }

        /// <summary>
        /// Odesli na zariadenie polozky
        /// </summary>
        /// <param name="items">IItems</param>
        /// <param name="update">Príznak aktualizácie odovzdaný zariadeniu</param>
        public IItems ExportItems(IItems items, bool update)
        {
            // Login runs before the try, so a login failure propagates without reaching the
            // finally that closes the port.
            Login();
            try
            {
                // Collects clones of items whose barcodes failed. They are appended to items only
                // after the loop, because adding to a collection while it is being enumerated
                // would break the foreach.
                IItems errorItems = ObjectCreator.CreateItems();
                ProgressSet(items.Count, "Export položiek...");

                int i = 0;
                foreach (IItem item in items)
                {
                    /// iteration pre kazdu polozku a jej bar kod
                    try
                    {
                        // Progress counts items, not barcodes, so the maximum set above is
                        // items.Count.
                        ProgressValue = ++i;
                        // čiarové kódy položky nie sú null
                        if (!(item.BarCodesObject is null))
                        {
                            foreach (IBarCode barCode in item.BarCodesObject)
                            {
                                try
                                {
                                    // A cancel request throws here and is caught by the
                                    // per-barcode catch like any other failure, so each remaining
                                    // barcode becomes an error item instead of ending the loop.
                                    CheckCloseRequest();
                                    // Codes that are empty or only whitespace are rejected here
                                    // and reported as error items.
                                    if (!string.IsNullOrEmpty(barCode.Code) && !string.IsNullOrEmpty(barCode.Code.Trim()))
                                    {
                                        // The Item constructor normalizes the code and builds the
                                        // fixed-width text. A code longer than 64 characters
                                        // throws there, which also ends up as an error item.
                                        if (!cl8000l.AddItem(new Item(barCode.Code,
                                                                     item.Quantity,
                                                                     item.Price,
                                                                     Ixneren.Tools.Text.Text.ConvertNationalToBasic(item.Name),
                                                                     Ixneren.Tools.Text.Text.ConvertNationalToBasic(item.Text),
                                                                     '1'), update))
                                            throw new Exception(
                                                string.Format("Nepodarilo sa pridať položku '{0}' s čiarovým kódom '{1}'.", item.Name, barCode.Code));
                                    }
                                    else
                                        throw new Exception(
                                            string.Format("Položka s názvom '{0}' nemá vyplnený čiarový kód, preto do databanky nebola poslaná.", item.Name));
                                }
                                catch (Exception ex)
                                {
                                    // The clone carries only the failing barcode and the error,
                                    // and the original item stays in items unchanged. For example,
                                    // an item with three barcodes where one fails leaves the
                                    // original plus one clone holding the failed code.
                                    IItem errorItem = item.Clone() as IItem;
                                    errorItem.BarCodesObject = ObjectCreator.CreateBarCodes();
                                    if (!(barCode is null) && !string.IsNullOrEmpty(barCode.Code))
                                        errorItem.BarCodesObject.Add(ObjectCreator.CreateBarCode(barCode.Code));
                                    errorItem.ErrorObject = ObjectCreator.CreateError(ex);
                                    errorItems.Add(errorItem);
                                }
                            }
                        }
                        else
                            throw new Exception(string.Format("Položka s názvom '{0}' nemá vyplnený čiarový kód, preto do databanky nebola poslaná.", item.Name));
                    }
                    catch (Exception ex)
                    {
                        // Reached for items whose barcode collection is null and for failures
                        // outside the per-barcode try. The error is set on the item itself, not on
                        // a clone.
                        item.ErrorObject = ObjectCreator.CreateError(ex);
                    }
                }

                foreach (IItem errorItem in errorItems)
                {
                    items.Add(errorItem);
                }
            }
            finally
            {
                // Closes the port whether the export finished or threw.
                cl8000l.PortClose();
            }
            // Runs only when no exception escaped, so a failed export leaves the progress bar set.
            ProgressReset();
            return items;
        }

        /// <summary>
        /// Zmazanie všetkých položiek v zariadení
        /// </summary>
        public void DeleteAllItems()
        {
            Login();
            ProgressSet(1, "Vymazanie záznamov...");
            try
            {
                CheckCloseRequest();
                // A false result becomes an exception with an empty message, which the catch below
                // traces and rethrows. The progress reset is skipped in that case.
                if (!cl8000l.DeleteAllItems())
                    throw new Exception("");
                ProgressValue = 1;
            }
            catch (Exception ex)
            {
                TraceS.Trace.TraceData(TraceEventType.Error, 0, ex);
                throw ex;
            }
            ProgressReset();
        }

        /// <summary>
        /// Načítanie položiek zo zariadenia
        /// </summary>
        /// <returns>IRecords</returns>
        public IRecords ImportRecords()
        {
            Login();
            // Both totals are read before any record is touched. countSerialNo is decremented as
            // serial numbers are attached, and it bounds the matching loop below.
            int countRecords = cl8000l.GetCountRecords();
            int countSerialNo = cl8000l.GetCountSerialNo();
            ProgressSet(countRecords, "Import záznamov...");
            // An empty device returns an empty collection without importing users or entering the
            // try.
            if (countRecords == 0)
                return ObjectCreator.CreateRecords();
            int i = 0;
            try
            {
                //Načítanie používateľov
                IUsers users = ImportUsers();
                //Záznamy načítané zo zariadenia
                IRecords records = ObjectCreator.CreateRecords();
                // A serial number read from the device but not yet matched is kept here, together
                // with its barcode, across iterations until a record with the same barcode claims
                // it.
                ISerialNumber serialNumberObject = null;
                string barCode = null; ;

                for (; i < countRecords; i++)
                {
                    CheckCloseRequest();
                    ProgressValue = i + 1;
                    // Each pass reads one record with GetRecord(false) and ends with DeleteRecord
                    // once its serial numbers have been handled.
                    Record record = cl8000l.GetRecord(false);
                    IRecord newRecord = ObjectCreator.CreateRecord();
                    // bar kod polozky
                    newRecord.BarCodeObject = ObjectCreator.CreateBarCode(record.Code);
                    newRecord.ScanDateTime = record.DateTime;
                    newRecord.ActualQuantity = record.Quantity;

                    // User ID "0" gets a fresh user with code "0" and no lookup. Any other ID
                    // takes the first imported user whose UserCode is equal.
                    if (record.UserId == "0")
                    {
                        newRecord.UserObject = ObjectCreator.CreateUser();
                        newRecord.UserObject.UserCode = record.UserId;
                    }
                    else
                    {
                        foreach (IUser user in users)
                        {
                            if (user.UserCode == record.UserId)
                            {
                                newRecord.UserObject = user;
                                break;
                            }
                        }
                    }
                    // If no user matched, a placeholder user carrying the error is attached, so
                    // the record is still imported.
                    if (newRecord.UserObject is null)
                    {
                        Exception ex = new Exception(string.Format(
                            "Užívateľa s kódom {1}, ktorý pridal položku {0} sa z databanky nepodarilo načítať.",
                            record.Code, record.UserId));
                        newRecord.UserObject = ObjectCreator.CreateUser();
                        newRecord.UserObject.ErrorObject = objectCreator.CreateError(ex);
                    }

                    // Looks up the record's code in the device's item list. A null result leaves
                    // ItemObject, Name and Price unset on the record.
                    Item cl8000Item = cl8000l.GetItem(record.Code);

                    if (!(cl8000Item is null))
                    {
                        int attr = 1;
                        // The attribute character is parsed as a number and cast to Status. For
                        // example, '1' becomes 1, and a non-digit makes TryParse set attr to 0.
                        System.Int32.TryParse(cl8000Item.Attribute.ToString(), out attr);

                        newRecord.ItemObject = ObjectCreator.CreateItem(null, /// string -> ID
                            cl8000Item.Code, /// string -> identifier
                            cl8000Item.Name, /// string -> name
                            cl8000Item.Quantity, /// decimal -> quantity
                            cl8000Item.Price, /// decimal -> price
                            cl8000Item.InfoText, /// string -> info
                            (Status)attr /// Status -> enum
                        );
                        newRecord.Name = cl8000Item.Name;
                        newRecord.Price = cl8000Item.Price;
                    }
                    records.Add(newRecord);

                    // Hands the caller the whole collection after every record, so partial
                    // progress can be saved before the device is changed further.
                    if (!(Backup is null)) Backup.Invoke(records);

                    int countSN = 0;
                    // Example: a record with code A and quantity 2, with device serial numbers A,
                    // A, B. The first two are attached, countSN reaches 2 and the loop breaks. B
                    // stays pending for a later record. Math.Abs makes a quantity of -1 take one
                    // serial number.
                    while (countSerialNo != 0)
                    {
                        if (serialNumberObject is null)
                        {
                            serialNumberObject = ObjectCreator.CreateSerialNumber();
                            // A new serial number is read only when none is pending, so an
                            // unmatched one is never read twice.
                            SerialNo cl8000SerialNo = cl8000l.GetSN();
                            serialNumberObject.SerialNo = cl8000SerialNo.No;
                            // barCode použijem pri ukladaní SN do databanky
                            barCode = cl8000SerialNo.BarCode;
                        }
                        if (!(newRecord.BarCodeObject is null) && newRecord.BarCodeObject.Code == barCode)
                        {
                            if (newRecord.SerialNumbersObject is null) newRecord.SerialNumbersObject = ObjectCreator.CreateSerialNumbers();
                            //SerialNumber - cloned
                            newRecord.SerialNumbersObject.Add((serialNumberObject.Clone() as ISerialNumber));
                            countSN++;
                            serialNumberObject = null;
                            barCode = null;
                            countSerialNo--;
                            if (!(Backup is null)) Backup.Invoke(records);
                            // DeleteSN runs after Backup, so each serial number removed from the
                            // device is already in a backup that includes it.
                            cl8000l.DeleteSN();
                            // With a quantity of 0, countSN never equals the target after
                            // incrementing, so the loop keeps taking serial numbers that match
                            // until one does not match or none remain.
                            if (countSN == Math.Abs(newRecord.ActualQuantity))
                            {
                                break;
                            }
                        }
                        // A pending serial number that did not match this record ends the loop and
                        // waits for the next record.
                        if (!(serialNumberObject is null))
                            break;
                    }
                    cl8000l.DeleteRecord();
                }

                // Recounts after the loop. If serial numbers remain but no records do,
                // DeleteAllRecords is called.
                countRecords = cl8000l.GetCountRecords();
                countSerialNo = cl8000l.GetCountSerialNo();
                if (countSerialNo > 0)
                {
                    if (countRecords == 0)
                        cl8000l.DeleteAllRecords();
                }
                ProgressReset();
                return records;
            }
            catch (Exception ex)
            {
                // On failure, the records gathered so far are reachable only through the earlier
                // Backup calls. The finally still closes the port.
                TraceS.Trace.TraceData(TraceEventType.Error, 0, ex);
                throw ex;
            }
            finally
            {
                cl8000l.PortClose();
            }
        }

        /// <summary>
        /// Zistuje počet importovaných položiek
        /// </summary>
        /// <returns>pocet itemov</returns>
        public int GetCountRecords()
        {
            // Progress and the cancel check run before Login. This method does not close the port.
            ProgressSet(1, "Vyčítanie počtu záznamov...");
            CheckCloseRequest();
            Login();
            try
            {
                int countRecords = cl8000l.GetCountRecords();
                ProgressValue = 1;
                return countRecords;
            }
            catch (Exception ex)
            {
                TraceS.Trace.TraceData(TraceEventType.Error, 0, ex);
                throw ex;
            }
        }
        /// <summary>
        /// Export používateľov do zariadenia
        /// </summary>
        public IUsers ExportUsers(IUsers users)
        {
            try
            {
                // A login failure reaches the outer catch and is traced and rethrown, so no user
                // is exported.
                Login();
                ProgressSet(users.Count, "Export užívateľov...");
                try
                {
                    int i = 0;
                    foreach (IUser user in users)
                    {
                        // Null entries are skipped without advancing progress, so the bar can stop
                        // short of users.Count.
                        if (user is null) continue;
                        // This check sits outside the per-user try, so a cancel request aborts the
                        // whole export through the outer catch instead of marking one user.
                        CheckCloseRequest();
                        ProgressValue = ++i;
                        try
                        {
                            // The User constructor pads or cuts the name to 16 characters and the
                            // PIN to 4.
                            if (!cl8000l.AddUser(new User(user.UserCode, user.Name, user.Password)))
                                throw new Exception("Nepodarilo sa exportovať užívateľa " + user.Name + ".");

                            // Set on any success, so Dispose restarts the device even if other
                            // users failed.
                            wasExportUsers = true;
                        }
                        catch (Exception ex)
                        {
                            TraceS.Trace.TraceData(TraceEventType.Error, 0, ex);
                            user.ErrorObject = ObjectCreator.CreateError(ex);
                        }
                    }
                    ProgressReset();
                }
                finally
                {
                }
            }
            catch (Exception ex)
            {
                TraceS.Trace.TraceData(TraceEventType.Error, 0, ex);
                throw ex;
            }
            return users;
        }

        /// <summary>
        /// Vymazanie všetkých používatelov
        /// </summary>
        public void DeleteAllUsers()
        {
            Login();
            ProgressSet(1, "Vymazanie užívateľov...");
            try
            {
                CheckCloseRequest();
                if (!cl8000l.DeleteAllUsers())
                    throw new Exception("");
                // Deleting users also marks a restart for Dispose, the same as an export.
                wasExportUsers = true;
                ProgressValue = 1;
            }
            catch (Exception ex)
            {
                TraceS.Trace.TraceData(TraceEventType.Error, 0, ex);
                throw ex;
            }
            ProgressReset();
        }
        #endregion

        #region IDatabank Members

        /// <summary>
        /// Ak sa vykonáva dlhotrvajúca operácia a užívateľ udá požiadavok na prerušenie
        /// program podláho tejto hodnoty prevezme požiadavok na zrušenie akcie a zruší ju.
        /// </summary>
        public bool CloseRequest
        {
            get { return closeRequest; }
            set { closeRequest = value; }

        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Any exception from Restart or Logout is swallowed, so Dispose never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (!(cl8000l is null))
                {
                    if (wasExportUsers)
                    {
                        cl8000l.Restart();
                        wasExportUsers = false;
                    }
                    else
                        cl8000l.Logout();
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region IDatabank Members


        /// <summary>
        /// Metóda vráti hodnotu, či sa tato operácia ma vykonať alebo neni potrebná.
        /// </summary>
        public bool CanOperation(OperationType operationType)
        {
            // Returns true for the six listed operations and false for any other OperationType.
            switch (operationType)
            {
                case OperationType.DeleteItems:
                    return true;

                case OperationType.ExportItems:
                    return true;

                case OperationType.ImportRecords:
                    return true;

                case OperationType.DeleteRecords:
                    return true;

                case OperationType.DeleteUsers:
                    return true;

                case OperationType.ExportUsers:
                    return true;

                default:
                    return false;
            }
        }

        #endregion

        #region IDatabank Members

        /// <summary>
        /// Zaznamenáva priebežný stav kompletale dokladu pri importe alebo výmene
        /// </summary>
        public event BarcObjectModel.BackupHandler Backup;

        #endregion

        /// <summary>
        /// Otestuje či počítač je prichystaný na komunikáciu so zariadením
        /// </summary>
        public bool TestCommunication()
        {
            // Returns true or throws from Login; it never returns false.
            Login();
            return true;
        }

        /// <summary>
        /// Prefixe pripojim a skontrolujem spojenie
        /// </summary>
        private void Login()
        {
            // Set to false only on an ID mismatch, so the catch can tell that case apart: a
            // mismatch is rethrown with its own message, and any other failure is wrapped with the
            // device-not-ready text and kept as the inner exception.
            bool serialNumberMatches = true;
            if (login)
                return;
            try
            {
                if (cl8000l.Login())
                {
                    if (!(DatabankSerialNumber is null) && DatabankSerialNumber != "")
                    {
                        string id = cl8000l.GetID();
                        // Only the expected value is trimmed. For example, an expected " 123 "
                        // matches a device ID of "123", but a device ID of " 123" does not match.
                        if (id != DatabankSerialNumber.Trim())
                        {
                            serialNumberMatches = false;
                            cl8000l.Logout();
                            login = false;
                            throw new Exception("Nie je pripojené zariadenie so správnym sériovým číslom.\n" +
                                "\tSériové číslo pripojeného zariadenia: " + id + "\n\tSériové číslo očakávaného zariadenia: " + DatabankSerialNumber);
                        }
                    }
                    login = true;
                    return;
                }
                else throw new Exception("Zariadenie nepovolilo prihlásenie.");
            }
            catch (Exception ex)
            {
                if (!serialNumberMatches)
                    throw new Exception(ex.Message);
                throw new Exception("Zariadenie nie je prichystané na komunikáciu (" + ex.Message + ").", ex);
            }
        }
        /// <summary>
        /// Throws OperationCanceledException. ExportItems catches it per barcode, while the other
        /// operations let it escape or trace and rethrow it.
        /// </summary>
        private void CheckCloseRequest()
        {
            if (closeRequest)
                throw new OperationCanceledException("Akcia prerušená užívateľom.");
        }

        private IUsers ImportUsers()
        {
            IUsers users = ObjectCreator.CreateUsers();
            try
            {
                Login();
                int count = cl8000l.GetCountUsers();
                for (int i = 0; i < count; i++)
                {
                    CheckCloseRequest();

                    // Device user numbers start at 1, so index i requests user i+1. Null users are
                    // skipped.
                    User cl8000User = cl8000l.GetUser(i + 1);
                    if (cl8000User is null) continue;
                    users.Add(ObjectCreator.CreateUser(cl8000User.UserId, null, null, cl8000User.UserName, cl8000User.UserPin));
                }
            }
            finally
            {
            }
            return users;
        }

        public int GetCountDocuments(DocumentType documentType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDocuments GetDocumentsList(DocumentType documentType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDocuments GetAllDocuments(DocumentType documentType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDocuments GetDocuments(IDocuments documents)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDocuments GetFullDocuments(IDocuments documents)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void DeleteAllDocuments(DocumentType documentType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDocuments DeleteDocuments(IDocuments documents)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDocuments AddDocuments(IDocuments documents)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IDocuments AddDocuments(IDocuments documents, bool update)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
