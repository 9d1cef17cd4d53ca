using System;
using System.IO;
using Meltetix;

namespace EmbeddedExample
{
    /// <summary>
    /// Does the part of a COM client of Barc.BarcEmbedded: creates it, hands it the request XML
    /// (file given on the command line) and prints the answer, or the error it keeps.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            var barc = new BarcEmbedded();
            try
            {
                Console.WriteLine(barc.MakeOperation(File.ReadAllText(args[0])));
                return 0;
            }
            catch (Exception)
            {
                Console.WriteLine("Chyba: " + barc.BarcException.InnerMessage);
                return 1;
            }
        }
    }
}
