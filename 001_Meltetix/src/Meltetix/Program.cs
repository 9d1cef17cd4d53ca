using Meltetix.Classes;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Meltetix
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Program
    {
        public static void Log(string text)
        {
            GlobalBarc.HandleMessage(TraceEventType.Information, text, false);
        }

        /// <summary>
        /// Both /in: and /out: are required; "?" shows help and ends without processing.
        /// </summary>
        public static void RunProcess(string[] args)
        {
            string inFile = "";
            string outFile = "";
            foreach (var param in args)
            {
                // The whole argument is lowercased, so the file paths lose their original case as
                // well.
                string par = param.ToLower();
                if (par.IndexOf("/in:") >= 0)
                {
                    // IndexOf matches the switch anywhere in the argument, and Replace removes
                    // every occurrence of it.
                    inFile = par.Replace("/in:", "").Trim();
                }
                if (par.IndexOf("/out:") >= 0)
                {
                    outFile = par.Replace("/out:", "").Trim();
                }
                if (par.IndexOf("?") >= 0)
                {
                    MessageBox.Show("Popis vstupnych parametrov:\n" +
                                    "\t/in:file\t-vstupny dokument (poziadavka)\n" +
                                    "\t/out:file\t-vystupny dokument (odpoved)", "Barc - help");
                    return;
                }
            }
            if (inFile == "" || outFile == "")
                throw new Exception("Neboli zadane spravne parametre.");

            Processing intr = new Processing();
            intr.Process(inFile, outFile);
        }
    }
}
