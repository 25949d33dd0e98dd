// Stand-in for CUpdate.exe, the vendor's updater that Updater.CheckUpdates starts: it notes that it
// ran, in CUpdate.log beside itself, and exits.
using System;
using System.IO;
using System.Reflection;

namespace CyveTra.Stubs
{
    static class Program
    {
        static void Main()
        {
            string log = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "CUpdate.log");
            File.AppendAllText(log, "CUpdate ran at " + DateTime.Now.ToString("s") + Environment.NewLine);
            Console.WriteLine("CUpdate ran");
        }
    }
}
