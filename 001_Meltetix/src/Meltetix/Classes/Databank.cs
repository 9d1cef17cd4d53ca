/*
 * Runs one job's device commands. The constructor picks the driver by device type, gives it object
 * creation, progress and an optional backup, and tests the link before any command. Each public
 * method calls the driver through Driver, converts the result to program objects, appends one
 * Command to ret.Commands and adds the number of elements with error text to ret.Error.Count. A
 * stop request from the progress window reaches the driver as CloseRequest, checked before each
 * call and on every progress change. EndCommunication comes last, unhooking the static progress
 * handler and disposing the driver.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using BarcObjectModel;
using Meltetix.Objects;
using static Ixneren.Tools.Windows.Forms.InnerProgress2;
using CommandType = Meltetix.Objects.Command.CommandType;

namespace Meltetix.Classes
{
    /// <summary>
    /// Spojenie úlohy so zariadením: vytvorí ovládač podľa Setup.Device, volá ho a výsledky
    /// zapisuje do odpovede ako príkazy; chyby prvkov pripočíta do ret.Error.
    /// </summary>
    [ComVisible(false)]
    class Databank
    {
        private readonly IDatabank device;
        private readonly string backupFile;

        public Databank(DataIn barc, DeviceType type)
        {
            Device d = barc.Setup.Device;
            // Takes the first run of digits, so "COM3" gives 3; a port name without digits gives
            // an empty match and int.Parse throws FormatException.
            int port = int.Parse(Regex.Match(d.RS232.Port, @"\d+").Value);
            // Only CipherLab8000L gets the CL8000L driver; every other device type gets the
            // ALVEVIA driver.
            if (type == DeviceType.CipherLab8000L)
                device = new CL8000L.DeviceCL8000L(port, d.RS232.Speed, d.SerialNumber);
            else
                device = new ALVEVIA.DatabankCL8000EV(port, d.RS232.Speed, d.SerialNumber);
            device.ObjectCreator = new ObjectCreator();
            device.ProgessBar = new ProgessBar(device);
            backupFile = barc.Setup.BackupFile;
            // The handler is attached only when a backup file is named, so WriteBackup always has
            // a path.
            if (!string.IsNullOrEmpty(backupFile)) device.Backup += WriteBackup;
            // Nedostupné zariadenie ukončí úlohu chybou NoConnect ešte pred príkazmi.
            Driver.TestCommunication();
            // Ovládač hlási priebeh aj priamo cez InnerProgress2.Progress; Stop sa mu odovzdá aj vtedy.
            Progress.ValueChanged += OnProgressValue;
        }

        /// <summary>
        /// Runs on every value change of the shared progress window, including progress the driver
        /// reports directly, so a stop request also arrives during long driver calls.
        /// </summary>
        private void OnProgressValue(object sender, ValueChangedEventArgs e)
        {
            ProgessBar.CheckStop(device);
        }

        /// <summary>
        /// Ovládač; pred každým volaním sa mu odovzdá Stop okna priebehu.
        /// </summary>
        private IDatabank Driver
        {
            get
            {
                // The check happens before the driver is returned, so the stop request is passed
                // on before every call.
                ProgessBar.CheckStop(device);
                return device;
            }
        }

        private void WriteBackup(IRecords records)
        {
            // The file is overwritten, not appended to, so it holds only the records of the most
            // recent Backup.
            using (var sw = new StreamWriter(backupFile, false, System.Text.Encoding.UTF8))
                new XmlSerializer(typeof(Records)).Serialize(sw, Records.ConvertFromModel(records));
        }

        public void ExportItems(Items items, DataOut ret, bool update)
        {
            IItems res = Driver.ExportItems(Items.ConvertToModel(items), update);
            // Only each item's own error counts, so two returned items with error text add 2.
            Answer(ret, new Command(update ? CommandType.UpdateItems : CommandType.AddItems, Items.ConvertFromModel(res)), res.Sum(i => Errors(i.ErrorObject)));
        }

        public void ExportUsers(Users users, DataOut ret)
        {
            IUsers res = Driver.ExportUsers(Users.ConvertToModel(users));
            Answer(ret, new Command(CommandType.AddUsers, Users.ConvertFromModel(res)), res.Sum(u => Errors(u.ErrorObject)));
        }

        public void ImportRecords(DataOut ret)
        {
            IRecords res = Driver.ImportRecords();
            // Uses the IRecord overload, which counts each record's own error together with those
            // of its user and serial numbers.
            Answer(ret, new Command(CommandType.GetAllRecords, Records.ConvertFromModel(res)), res.Sum(Errors));
        }

        public void GetCountRecords(DataOut ret)
        {
            Answer(ret, new Command(CommandType.GetCountRecords, Driver.GetCountRecords()), 0);
        }

        public void DeleteAllUsers(DataOut ret)
        {
            Driver.DeleteAllUsers();
            Answer(ret, new Command(CommandType.DeleteAllUsers), 0);
        }

        public void DeleteAllItems(DataOut ret)
        {
            Driver.DeleteAllItems();
            Answer(ret, new Command(CommandType.DeleteAllItems), 0);
        }

        public void GetCountDocuments(DocumentType documentType, DataOut ret)
        {
            // The document type is copied onto the command so that the answer says which type was
            // counted.
            Answer(ret, new Command(CommandType.GetCountDocuments, Driver.GetCountDocuments(documentType)) { DocumentType = documentType }, 0);
        }

        public void GetDocumentsList(DocumentType documentType, DataOut ret)
        {
            Answer(ret, CommandType.GetDocumentsList, Driver.GetDocumentsList(documentType));
        }

        public void GetAllDocuments(DocumentType documentType, DataOut ret)
        {
            Answer(ret, CommandType.GetAllDocuments, Driver.GetAllDocuments(documentType));
        }

        public void GetDocuments(Documents documents, DataOut ret)
        {
            Answer(ret, CommandType.GetDocuments, Driver.GetDocuments(Documents.ConvertToModel(documents)));
        }

        public void GetFullDocuments(Documents documents, DataOut ret)
        {
            Answer(ret, CommandType.GetFullDocuments, Driver.GetFullDocuments(Documents.ConvertToModel(documents)));
        }

        public void DeleteAllDocuments(DocumentType documentType, DataOut ret)
        {
            Driver.DeleteAllDocuments(documentType);
            Answer(ret, new Command(CommandType.DeleteAllDocuments) { DocumentType = documentType }, 0);
        }

        public void DeleteDocuments(Documents documents, DataOut ret)
        {
            Answer(ret, CommandType.DeleteDocuments, Driver.DeleteDocuments(Documents.ConvertToModel(documents)));
        }

        public void AddDocuments(Documents documents, DataOut ret, bool update)
        {
            Answer(ret, update ? CommandType.UpdateDocuments : CommandType.AddDocuments, Driver.AddDocuments(Documents.ConvertToModel(documents), update));
        }

        public void EndCommunication()
        {
            // Progress is static, so without unhooking, the handler would keep this Databank alive
            // and keep calling CheckStop on a disposed driver.
            Progress.ValueChanged -= OnProgressValue;
            device.Dispose();
        }

        private static void Answer(DataOut ret, CommandType type, IDocuments documents)
        {
            // A null result adds no errors.
            Answer(ret, new Command(type) { Documents = Documents.ConvertFromModel(documents) }, documents == null ? 0 : documents.Sum(Errors));
        }

        private static void Answer(DataOut ret, Command cmd, int errors)
        {
            ret.Commands.Add(cmd);
            // Errors add up over all commands of the job; for example, one item error followed by
            // a document with two failed records gives 3.
            ret.Error.Count += errors;
        }

        /// <summary>
        /// Ovládač ALVEVIA dáva sériovým číslam chybu aj bez textu; za chybu sa ráta len chyba s textom.
        /// </summary>
        private static int Errors(IError error)
        {
            // An error with no text counts as 0, so error objects without text are not counted.
            return error == null || string.IsNullOrEmpty(error.Text) ? 0 : 1;
        }

        private static int Errors(IRecord record)
        {
            // Example: a record with error text, a user without an error and two serial numbers,
            // one of which has text, gives 1 + 0 + 1 = 2.
            return Errors(record.ErrorObject) + (record.UserObject == null ? 0 : Errors(record.UserObject.ErrorObject))
                + (record.SerialNumbersObject == null ? 0 : record.SerialNumbersObject.Sum(s => Errors(s.ErrorObject)));
        }

        private static int Errors(IDocument document)
        {
            return Errors(document.ErrorObject) + (document.RecordsObject == null ? 0 : document.RecordsObject.Sum(Errors));
        }

        /// <summary>
        /// Priebeh ovládača v okne InnerProgress2.Progress; Stop okna nastaví ovládaču CloseRequest.
        /// </summary>
        private class ProgessBar : IProgessBar
        {
            private readonly IDatabank device;

            public ProgessBar(IDatabank device)
            {
                this.device = device;
            }

            public static void CheckStop(IDatabank device)
            {
                // Only ever sets the flag, never clears it, so once stop is asked the driver keeps
                // seeing it.
                if (Progress.ProgressRequestToClose) device.CloseRequest = true;
            }

            public void ProgressSet(int maximum, string text)
            {
                CheckStop(device);
                Progress.ProgressSet(maximum, text);
            }

            public int ProgressValue
            {
                set
                {
                    CheckStop(device);
                    Progress.ProgressValue = value;
                }
            }

            public void ProgressReset()
            {
                Progress.ProgressReset();
            }
        }
    }
}
