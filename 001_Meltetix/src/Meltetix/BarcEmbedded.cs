/*
 * Exposes the library to COM as "Barc.BarcEmbedded" with one operation, MakeOperation, which
 * passes an XML request to Processing and returns the serialized DataOut result. Registration
 * hooks add a Control subkey and the assembly CodeBase to the class key, and unregistration
 * removes them. Failures in MakeOperation are logged, wrapped in a MeltetixException, kept in a
 * static field that BarcException reads, and thrown to the caller.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Web;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Meltetix.Classes;
using Meltetix.Objects;

namespace Meltetix
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A6DA7237-6CE6-357F-9A2C-0412987247CB")]
    [ProgId("Barc.BarcEmbedded")]
    public class BarcEmbedded
    {
        #region Konstruktor
        public BarcEmbedded()
        {
        }
        #endregion
        #region Registracia COM objektu a implementacia rozhrania
        /// <summary>
        /// Runs during COM registration with the full class key path. The "HKEY_CLASSES_ROOT\"
        /// prefix is removed because the key is opened relative to Registry.ClassesRoot. Every
        /// exception is swallowed, so a missing key or denied access does not stop registration.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterClass(String key)
        {
            try
            {
                StringBuilder sb = new StringBuilder(key);
                sb.Replace(@"HKEY_CLASSES_ROOT\", "");
                RegistryKey classKey = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
                RegistryKey ctrl = classKey.CreateSubKey("Control");
                ctrl.Close();
                RegistryKey inproc = classKey.OpenSubKey("InprocServer32", true);
                inproc.SetValue("CodeBase", System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                inproc.Close();
                classKey.Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Undoes RegisterClass; the false arguments make missing entries no error, and any other
        /// exception is swallowed.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterClass(String key)
        {
            try
            {
                StringBuilder sb = new StringBuilder(key);
                sb.Replace(@"HKEY_CLASSES_ROOT\", "");
                RegistryKey classKey = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
                classKey.DeleteSubKey("Control", false);
                RegistryKey inproc = classKey.OpenSubKey("InprocServer32", true);
                if (inproc != null)
                {
                    inproc.DeleteValue("CodeBase", false);
                    inproc.Close();
                }
                classKey.Close();
            }
            catch (Exception)
            { }
        }
        #endregion inicializacia COM
        #region Exceptions
        /// <summary>
        /// Static, so every instance shares the last exception recorded by ThrowEx; until one
        /// occurs, it holds the "Neznáma chyba." exception.
        /// </summary>
        private static MeltetixException barcException = new MeltetixException("Neznáma chyba.");

        public MeltetixException BarcException
        {
            get
            {
                try
                {
                    return barcException == null ? new MeltetixException() : barcException;
                }
                catch (Exception ex)
                {
                    ThrowEx(ex);
                }
                return null;
            }
            set
            {
                try
                {
                    barcException = value;
                }
                catch (Exception ex)
                {
                    ThrowEx(ex);
                }
            }
        }
        #endregion
        #region Metody

        /// <summary>
        /// An empty string means Processing returned no result. Exceptions go to
        /// GlobalMeltetix.HandleException and then to ThrowEx, which always throws, so the return
        /// after it is not reached. In debug mode, the finally block logs the request again whether
        /// or not processing failed.
        /// </summary>
        public string MakeOperation(string xml)
        {
            try
            {
                if (GlobalMeltetix.IsDebugMode) GlobalMeltetix.BarcTrace.TraceData(TraceEventType.Information, 0, new object[] { "MakeOperation start", xml });
                Processing process = new Processing();
                DataOut result = process.Process(xml);
                if (result == null)
                    return "";
                return DataOut.SerializationToStr(result);
            }
            catch (Exception ex)
            {
                GlobalMeltetix.HandleException(ex, false);
                ThrowEx(ex);
                return "";
            }
            finally
            {
                if (GlobalMeltetix.IsDebugMode) GlobalMeltetix.BarcTrace.TraceData(TraceEventType.Information, 0, new object[] { "MakeOperation end", xml });
            }
        }
        #endregion

        #region Pomocne metody
        /// <summary>
        /// Writes a timestamped trace error with the assembly version and the exception, ignoring
        /// any failure to trace. It then wraps the exception, stores it for BarcException and
        /// throws it, so control never returns to the caller.
        /// </summary>
        private static void ThrowEx(Exception ex)
        {
            try
            {
                Trace.TraceError(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.ffffff: ") + "Automatic throwed exeption\n" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n{0}", ex);
            }
            catch (Exception)
            { }
            barcException = new MeltetixException(ex);
            throw barcException;
        }
        #endregion
    }
}
