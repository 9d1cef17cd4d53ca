/*
 * Reads a request either from a file path or from an XML string, deserializes it into DataIn and
 * produces a DataOut reply. In server mode the first configured device is put into the request and
 * the commands run locally. Otherwise a request whose device type is BarcServer and that has no
 * DeviceSetup command is reserialized and sent to that server over TCP/IP; any other request runs
 * locally. A local run builds a Databank for the device type, runs each command in order while
 * updating the progress display, and always ends communication afterwards. The reply is stored in
 * OutXml and, when an output path is set, written to that file as UTF-8.
 */
using System;
using System.Data;
using System.IO;
using static Ixneren.Tools.Windows.Forms.InnerProgress2;
using Meltetix.Classes;
using Meltetix.Objects;
using static Ixneren.Tools.TraceS;
using System.Linq;

namespace Meltetix
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class Processing
    {
        /// <summary>
        /// Set by the public Process overloads before the shared private Process runs; an empty
        /// inFile makes Start read the request from inXml instead.
        /// </summary>
        string inFile, outFile;
        /// <summary>
        /// outXml is filled by WriteXml with the serialized reply, whichever entry point was used.
        /// </summary>
        string inXml, outXml;
        public string InXml
        {
            get { return inXml; }
            set { inXml = value; }
        }
        public string OutXml
        {
            get { return outXml; }
            set { outXml = value; }
        }

        /// <summary>
        /// File-based entry: InXml is cleared so Start takes the request from inFile.
        /// </summary>
        public DataOut Process(string inFile, string outFile)
        {
            this.inFile = inFile;
            this.outFile = outFile;
            this.InXml = "";
            return Process();
        }

        /// <summary>
        /// String-based entry: with both paths empty nothing is logged as a path, no file is
        /// written, and the reply is available only through OutXml.
        /// </summary>
        public DataOut Process(string inXml)
        {
            this.inFile = "";
            this.outFile = "";
            this.InXml = inXml;
            return Process();
        }

        /// <summary>
        /// The finally stops the progress window even when Start throws; in server mode no progress
        /// window is used, so it is left alone.
        /// </summary>
        private DataOut Process()
        {
            try
            {
                return Start();
            }
            finally
            {
                if(!GlobalMeltetix.IsBarcServer) Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StopProgress();
            }
        }

        private DataOut Start()
        {
            try
            {
                // Paths are logged only when both are set, which is the file-based case.
                if (!String.IsNullOrEmpty(inFile) && !String.IsNullOrEmpty(outFile))
                {
                    Program.Log(inFile);
                    Program.Log(outFile);
                }
                Program.Log("Pred nacitanim.");
                DataIn barc = null;

                // A non-empty file path takes precedence over inXml.
                if (!string.IsNullOrEmpty(inFile)) barc = DataIn.Deserialization(inFile);
                else barc = DataIn.DeserializationFromString(inXml);

                Program.Log("Po nacitani " + inFile);
                // If deserialization yields null, null is returned and no output is written.
                if (barc != null)
                {
                    // Progress is shown outside server mode unless a DeviceSetup command is
                    // present; ExecuteCommand stops progress itself before running DeviceSetup.
                    if (!GlobalMeltetix.IsBarcServer && (barc.Commands == null || !barc.Commands.Any(x => x.OperationType == Command.CommandType.DeviceSetup)))
                    {
                        ShowProgress();
                    }

                    DataOut ret = null;

                    if (GlobalMeltetix.IsBarcServer)
                    {
                        // Server mode requires a configured server with at least one device;
                        // otherwise a MessageException is thrown and reported in the catch below.
                        if (GlobalMeltetix.ConfigServer == null || !GlobalMeltetix.ConfigServer.IsConfigured ||
                            GlobalMeltetix.ConfigServer.Devices == null || GlobalMeltetix.ConfigServer.Devices.Count == 0)
                            throw new MessageException("Server nie je nakonfigurovaný.", System.Diagnostics.TraceEventType.Warning, true);

                        // Any device given in the request is replaced by the first configured
                        // device.
                        if (barc.Setup == null) barc.Setup = new Setup();
                        barc.Setup.Device = GlobalMeltetix.ConfigServer.Devices.FirstOrDefault();
                        ret = ProcessComm(barc);
                    }
                    else
                    {
                        // Forwarding happens only when the device type string equals the
                        // BarcServer name and Commands is null or holds no DeviceSetup command; a
                        // request containing DeviceSetup is processed locally instead.
                        if (barc.Setup != null && barc.Setup.Device != null && barc.Setup.Device.Type == DeviceType.BarcServer.ToString() && ((barc.Commands != null && !barc.Commands.Any(x => x.OperationType == Command.CommandType.DeviceSetup)) || (barc.Commands == null)))
                        {
                            var terminal = barc.Setup.Device.TCPIP;
                            
                            if (terminal == null)
                            {
                                throw new MessageException("Zariadenie 'Barc Server' nie je správne nakonfigurované.");
                            }
                            
                            Classes.ServerServices.BarcServerDevice terminalBarc = new Classes.ServerServices.BarcServerDevice(terminal);
                            try
                            {
                                // In file mode inXml is still empty, so the parsed request is
                                // serialized again to obtain XML to send; in string mode the
                                // caller's XML is sent unchanged.
                                if (!String.IsNullOrEmpty(inFile))
                                    inXml = DataIn.SerializationToStr(barc);
                                

                                // display progress bar immediately after connecting
                                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressText = "Prebieha komunikácia...";
                                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.InfiniteProgress = true;
                                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressAddLog(string.Format("Odosielanie a spracovanie úlohy serverom...", new object[0]));
                                Program.Log("Odosielanie a spracovanie úlohy serverom");
                                // The server's reply string is parsed as a DataOut and saved like
                                // a local result.
                                string res = terminalBarc.BarcClient.SendJob(inXml);
                                Program.Log("Úloha spracovaná");
                                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressAddLog(string.Format("Úloha spracovaná...", new object[0]));
                                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.InfiniteProgress = false;
                                ret = DataOut.DeserializationFromString(res);
                                Program.Log("Pred ulozenim (b)");
                                // The forwarded path writes and returns here, so the shared write
                                // after the if/else runs only for local processing.
                                WriteXml(ret, outFile);
                                Program.Log("Po ulozeni (b) " + outFile);
                                return ret;
                            }
                            finally
                            {
                                // The client is closed whether SendJob succeeded or threw.
                                if (terminalBarc != null) terminalBarc.BarcClient.Close();
                            }
                        }
                        else
                        {
                            ret = ProcessComm(barc);
                        }
                    }

                    Program.Log("Pred ulozenim.");
                    WriteXml(ret, outFile);
                    Program.Log("Po ulozeni " + outFile);
                    return ret;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                GlobalMeltetix.HandleException(ex, false);
                // The exception is reported without ending the program, then rethrown so callers
                // still see the failure.
                throw ex;
            }
        }

        /// <summary>
        /// OutXml is set on every call, even without a path; an existing output file is
        /// overwritten, not appended to.
        /// </summary>
        private void WriteXml(DataOut retB, string outFile)
        {
            var doc = DataOut.Serialization(retB);
            OutXml = doc.InnerXml;
            if (!String.IsNullOrEmpty(outFile))
            {
                StreamWriter sw = new StreamWriter(outFile, false, System.Text.Encoding.UTF8);
                try
                {
                    doc.Save(sw);
                }
                finally
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Holds the connection created by Process(DataIn); the finally there calls
        /// EndCommunication on it when it is not null.
        /// </summary>
        Databank databank;
        public Databank Databank
        {
            get { return databank; }
            set { databank = value; }
        }

        /// <summary>
        /// Takes an object and casts it to DataIn, so any other argument type throws
        /// InvalidCastException.
        /// </summary>
        DataOut ProcessComm(object barc)
        {
            return Process((DataIn)barc);
        }

        /// <summary>
        /// Builds the reply with the request's Setup and a fresh Error and Commands list, then
        /// fills it while the commands run.
        /// </summary>
        DataOut Process(DataIn barc)
        {
            DataOut ret = new DataOut();
            try
            {
                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressSet(100, "Inicializácia...");

                ret.Setup = barc.Setup;
                ret.Error = new Error();
                ret.Commands = new Commands();

                try
                {
                    // If device creation fails, the reply carries a NoConnect error with Count 1,
                    // no command runs, and databank is reset to null so the finally skips
                    // EndCommunication.
                    databank = InitDevice(barc);
                }
                catch (Exception ex)
                {
                    Trace.TraceData(System.Diagnostics.TraceEventType.Error, 0, ex);
                    ret.Error = new Error(Error.ErrorType.NoConnect, ex.Message);
                    ret.Error.Count += 1;
                    databank = null;
                    return ret;
                }

                // If Commands is null, reading Count throws here and the outer catch records it as
                // a NoConnect error.
                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressSet(barc.Commands.Count, "Inicializácia...");
                int count = 0;
                foreach (Command cmd in barc.Commands)
                {
                    // With three commands, the second one shows "2 / 3", sets the progress value
                    // to 1 and starts the inner progress from 1 to 2.
                    count++;

                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressText = "Vykonáva sa úloha: " + count + " / " + barc.Commands.Count;
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressValue = count - 1;
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.InnerProgressStart(count - 1, count, string.Format("Vykonávam úlohu {0}...", count));
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressAddLog(string.Format("Vykonávam úlohu {0}...", count));

                    // ExecuteCommand catches its own exceptions, so one failing command does not
                    // stop the ones after it.
                    ExecuteCommand(cmd, ret, databank);
                    
                    Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.InnerProgressStop();
                }

                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressReset();
                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.ProgressText = "Ukončujem komunikáciu...";
                
                // A reply with no command results gets a null Commands list instead of an empty
                // one.
                if (ret.Commands.Count == 0) ret.Commands = null;
            }
            catch (Exception ex)
            {
                Trace.TraceData(System.Diagnostics.TraceEventType.Error, 0, ex);
                ret.Error = new Error(Error.ErrorType.NoConnect, ex.Message);
                ret.Error.Count += 1;
            }
            finally
            {
                // Communication is ended after both success and failure, whenever a device
                // connection was created.
                if (databank != null) databank.EndCommunication();
            }
            return ret;
        }

        internal void ExecuteCommand(Command cmd, DataOut ret, Databank databank)
        {
            try
            {
                // With no databank (setup-only request, missing device or unrecognised type) every
                // command except DeviceSetup is skipped without any result or error.
                if (databank == null && cmd.OperationType != Command.CommandType.DeviceSetup) return;
                // Add and update variants share one Databank method, with the boolean selecting
                // update; command types not listed here do nothing.
                switch (cmd.OperationType)
                {
                    case Command.CommandType.AddItems:
                        databank.ExportItems(cmd.Items, ret, false);
                        break;
                    case Command.CommandType.UpdateItems:
                        databank.ExportItems(cmd.Items, ret, true);
                        break;
                    case Command.CommandType.AddUsers:
                        databank.ExportUsers(cmd.Users, ret);
                        break;
                    case Command.CommandType.GetAllRecords:
                        databank.ImportRecords(ret);
                        break;
                    case Command.CommandType.GetCountRecords:
                        databank.GetCountRecords(ret);
                        break;
                    case Command.CommandType.DeleteAllUsers:
                        databank.DeleteAllUsers(ret);
                        break;
                    case Command.CommandType.DeleteAllItems:
                        databank.DeleteAllItems(ret);
                        break;
                    case Command.CommandType.GetCountDocuments:
                        databank.GetCountDocuments(cmd.DocumentType, ret);
                        break;
                    case Command.CommandType.GetDocumentsList:
                        databank.GetDocumentsList(cmd.DocumentType, ret);
                        break;
                    case Command.CommandType.GetAllDocuments:
                        databank.GetAllDocuments(cmd.DocumentType, ret);
                        break;
                    case Command.CommandType.GetDocuments:
                        databank.GetDocuments(cmd.Documents, ret);
                        break;
                    case Command.CommandType.GetFullDocuments:
                        databank.GetFullDocuments(cmd.Documents, ret);
                        break;
                    case Command.CommandType.DeleteAllDocuments:
                        databank.DeleteAllDocuments(cmd.DocumentType, ret);
                        break;
                    case Command.CommandType.DeleteDocuments:
                        databank.DeleteDocuments(cmd.Documents, ret);
                        break;
                    case Command.CommandType.AddDocuments:
                        databank.AddDocuments(cmd.Documents, ret, false);
                        break;
                    case Command.CommandType.UpdateDocuments:
                        databank.AddDocuments(cmd.Documents, ret, true);
                        break;
                    case Command.CommandType.DeviceSetup:
                        // Outside server mode the progress window is closed before configuration
                        // runs.
                        if (!GlobalMeltetix.IsBarcServer)
                        {
                            Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StopProgress();
                        }
                        Config.ConfigBarc(ret);
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceData(System.Diagnostics.TraceEventType.Error, 0, ex);
                // A failed command is added to the reply with the error type given by GetErrorType
                // and the exception message; ret.Error.Count is incremented as well, so two
                // failing commands leave it at 2.
                Command cmdRes = ret.Commands.Add(new Command(cmd.OperationType, Command.GetErrorType(cmd.OperationType)));
                cmdRes.Error.Text = ex.Message;
                cmdRes.Error.Count += 1;
                ret.Error.Count++;
            }
        }

        /// <summary>
        /// Returns null for a request whose only command is DeviceSetup, for a missing device, or
        /// for an unrecognised device type; it throws only when Setup is missing and the request is
        /// not setup-only.
        /// </summary>
        private Databank InitDevice(DataIn barc)
        {
            if (barc.Setup == null)
            {
                if (barc.Commands != null && barc.Commands.Count == 1 && barc.Commands[0].OperationType == Command.CommandType.DeviceSetup) return null;

                throw new Exception("V požadovanom úkone chýba nastavenie.");
            }

            if (barc.Commands != null)
            {
                if (barc.Commands.Count == 1 && barc.Commands[0].OperationType == Command.CommandType.DeviceSetup) return null;
            }
            if (barc.Setup.Device == null) return null;

            // The device type string is matched against the enum member names, so the comparison
            // is case-sensitive and exact.
            switch (barc.Setup.Device.Type)
            {
                case nameof(DeviceType.CipherLab8000L):
                    return new Databank(barc, DeviceType.CipherLab8000L);
                case nameof(DeviceType.CipherLab8000LEV):
                    return new Databank(barc, DeviceType.CipherLab8000LEV);
                default:
                    
                    return null;
            }
        }

        /// <summary>
        /// The server-mode check is repeated here, so this method is harmless to call in server
        /// mode.
        /// </summary>
        private void ShowProgress()
        {
            if (!GlobalMeltetix.IsBarcServer)
                Ixneren.Tools.Windows.Forms.InnerProgress2.Progress.StartProgress(true);
        }
    }
}
