// A caller of CyveTra, as the vendor's programs use it: Example.exe <server url> <username> <password>
// This build is 100; a server with a newer build starts CUpdate.exe and ends the example.
using System;
using System.Threading;
using CyveTra.Core;

namespace CyveTra.Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            Updater.UpdateUpdater();
            App.Name = "Example";
            App.Server = args[0];
            Account.Details = new string[] { args[1], args[2] };

            AutoResetEvent done = new AutoResetEvent(false);
            Account.ValidationCompleted += code => { Console.WriteLine("Account: " + code); done.Set(); };
            Account.ValidateAccount();
            done.WaitOne();

            Console.WriteLine("Checking for updates, build " + App.Build);
            Updater.UpdateCompletedHandler += () => { Console.WriteLine("Update check completed"); done.Set(); };
            Updater.CheckUpdates();
            if (!done.WaitOne(30000))
                Console.WriteLine("Update check: no answer (" + App.LastLog.Message + ")");
        }
    }
}
