/*
 * Holds the stored login for the current user and checks it with the control server on a
 * background thread. Details loads the username and password from the per-user registry key on
 * first use and caches them; its setter writes both back and encrypts the password for the current
 * user. ValidateAccount starts a worker that sends a random challenge through
 * IO.Net.SendCtrlCommand and compares the reply with a value computed from that challenge. The
 * outcome is stored in AuthStatus before ValidationCompleted is raised.
 */
using System;

using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace CyveTra.Core
{
    public static class Account
    {
        public enum AuthCode
        {
            Pending = 0,    // request for authentication in progress (or not begun)
            OK,             // authentication was successful
            Fail,           // authentication failed due to invalid credentials
            Error,          // authentication failed due to communications error
            BadChallenge    // authentication failed due to incorrect challenge response
        }
 
        /// <summary>
        /// Index 0 is the username and index 1 the plain-text password; the field is null until the
        /// first read or set, and after that the registry is not read again.
        /// </summary>
        static string[] _acc = null;
        public static string[] Details
        {
            get
            {
                if ( _acc == null )
                {
                    // CreateSubKey opens the key, or creates it when it is absent, so a first run
                    // yields two empty strings rather than failing.
                    RegistryKey appKey = Registry.CurrentUser.CreateSubKey("Software\\" + App.Vendor + "\\" + App.Name, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    string username = appKey.GetValue("username", "").ToString();
                    // The password is kept encrypted for the user; a plain one from before is read as it is.
                    object password = appKey.GetValue("password", "");
                    appKey.Close();
                    _acc = new string[] { username, password is byte[] ? Encoding.UTF8.GetString(ProtectedData.Unprotect((byte[])password, null, DataProtectionScope.CurrentUser)) : password.ToString() };
                }
                return _acc;
            }
            set
            {
                // The cache is replaced before the writes, so later reads return this value
                // without touching the registry; value must hold at least two strings.
                _acc = value;
                RegistryKey appKey = Registry.CurrentUser.CreateSubKey("Software\\" + App.Vendor + "\\" + App.Name, RegistryKeyPermissionCheck.ReadWriteSubTree);
                appKey.SetValue("username", _acc[0], RegistryValueKind.String);
                appKey.SetValue("password", ProtectedData.Protect(Encoding.UTF8.GetBytes(_acc[1]), null, DataProtectionScope.CurrentUser), RegistryValueKind.Binary);
                appKey.Close();
            }
        }

        /// <summary>
        /// Stays Pending until the first validation finishes, and each later validation overwrites
        /// it.
        /// </summary>
        static AuthCode _AuthStatus = AuthCode.Pending;

        public static AuthCode AuthStatus
        {
            get
            {
                return _AuthStatus;
            }
        }

        public delegate void ValidationCompletedHandler(AuthCode code);
        public static event ValidationCompletedHandler ValidationCompleted;
        
        /// <summary>
        /// Returns at once, and the result arrives only through ValidationCompleted and AuthStatus;
        /// each call starts its own worker, so overlapping calls can finish in any order.
        /// </summary>
        public static void ValidateAccount()
        {
            BackgroundWorker loginWorker = new BackgroundWorker();
            loginWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(AccountWorker_DoWork);
            loginWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(AccountWorker_RunWorkerCompleted);
            // Kick off the asynchronous operation.
            loginWorker.RunWorkerAsync();
        }

        private static void AccountWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // nonce generator (5-7 digit length)
            try
            {
                // generate challenge
                Random cRand = new Random();
                double challenge = cRand.Next(10000, 10000000);
                // The reply is accepted only when it equals floor((challenge*27 mod 13 + 9)/3),
                // which lies from 3 to 7; for a challenge of 10000, 270000 mod 13 is 3 and (3+9)/3
                // gives "4".
                string result = IO.Net.SendCtrlCommand("validate", challenge.ToString());

                // connection error
                if ( result == null ) {
                    e.Result = AuthCode.Error;
                    return;
                }

                // account failure
                if ( result.StartsWith("ERR:") )
                {
                    e.Result = AuthCode.Fail;
                    return;
                }

                // response
                double response = Math.Floor( (challenge*27 % 13 + 9) / 3);

                // valid?
               e.Result =  (result == response.ToString()) ? AuthCode.OK : AuthCode.BadChallenge;
            }
            catch
            {
                // Any exception thrown here is reported as Error, so e.Result always holds an
                // AuthCode when the worker completes.
                e.Result = AuthCode.Error;
            }
        }

        private static void AccountWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The status is stored before subscribers are told, so handlers that read AuthStatus
            // see the new code.
            _AuthStatus = (AuthCode)e.Result;
            OnValidationCompleted(_AuthStatus);
        }

        /// <summary>
        /// Raises ValidationCompleted with the given code and does nothing when no handler is
        /// attached.
        /// </summary>
        public static void OnValidationCompleted(AuthCode code)
        {
            if (ValidationCompleted != null)
                ValidationCompleted(code);
        }

    }
}
