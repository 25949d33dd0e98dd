/*
 * Checks a control server for a newer build and hands over to a separate updater executable. It
 * also swaps in a freshly downloaded copy of that updater. CheckUpdates runs the check on a
 * BackgroundWorker. If the server build is newer, it starts the updater and kills processes named
 * App.BinaryName. If the build is equal or older, or any exception occurs, it raises
 * UpdateCompletedHandler instead. UpdateUpdater replaces the existing updater executable with the
 * "<UpdateBinary>.exe.utemp" file beside the app.
 */
using CyveTra.IO;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Windows;

namespace CyveTra.Core
{
    public static class Updater
    {
        static public string UpdateBinary = "CUpdate";

        #region Events
        public delegate void UpdateCompleted();
        public static event UpdateCompleted UpdateCompletedHandler;
        #endregion

        /// <summary>
        /// Waits briefly for a running updater, then deletes the old executable and renames the
        /// .utemp copy over it. A failed delete or move is logged rather than thrown.
        /// </summary>
        public static void UpdateUpdater()
        {
            string updaterFile = Path.Combine(App.AppPath, UpdateBinary) + ".exe";

            if (File.Exists(updaterFile + ".utemp"))
            {
                int timeout = 0;
                while (Process.GetProcessesByName(UpdateBinary).Length > 0)
                {
                    System.Threading.Thread.Sleep(500);
                    // The post-increment compares before adding, so the loop ends on the fifth
                    // pass (timeout 4 > 3). That makes at most five 500 ms sleeps, about 2.5 s,
                    // before the swap goes ahead.
                    if (timeout++ > 3)
                        break;
                }

                try
                {
                    File.Delete(updaterFile);
                    File.Move(updaterFile + ".utemp", updaterFile);
                }
                catch (Exception e)
                {
                    App.Log(ErrorCode.Error, "Failed to apply new updater: " + e.Message);
                }
            }
        }

        public static void CheckUpdates()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new System.ComponentModel.DoWorkEventHandler(UpdateWorker_DoWork);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// This runs on a worker thread, so UpdateCompletedHandler subscribers are called off the
        /// UI thread. A null response returns without raising the event.
        /// </summary>
        private static void UpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                String response = Net.SendCtrlCommand("build", "");
                if (response == null)
                    return;

                // The build number is read from the second non-empty CRLF-separated line. A
                // shorter or non-numeric reply throws and ends in the catch, which reports
                // completion.
                String[] lines = response.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length < 2)
                    throw new Exception("Server response too short");
                int serverBuild = Convert.ToInt32(lines[1]);

                if (App.Build < serverBuild)
                {

                    // start updater, and close CyveTra...
                    Process.Start(Path.Combine(App.AppPath, UpdateBinary) + ".exe");

                    // make sure other process is closed...
                    foreach (Process proc in Process.GetProcessesByName(App.BinaryName))
                        proc.Kill();
                }
                else
                {
                    OnUpdateCompleted();
                }
            }
            catch (Exception)
            {
                // error updating
                OnUpdateCompleted();
            }
        }

        public static void OnUpdateCompleted()
        {
            UpdateCompletedHandler?.Invoke();
        }

    }

    public enum ErrorCode { Notice, Warning, Error };
}
