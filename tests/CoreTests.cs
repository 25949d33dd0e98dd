using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using CyveTra.Analytics;
using CyveTra.Core;
using CyveTra.IO;
using Microsoft.Win32;
using Xunit;

namespace CyveTra.Tests
{
    // App, Account, Updater, Net and Geo share static settings, so their tests run in this one class.
    public class CoreTests : IClassFixture<ServerFixture>
    {
        readonly string url;

        public CoreTests(ServerFixture server)
        {
            url = "http://127.0.0.1:" + server.Port;
            App.Server = url + "/_app-ctrl";
            Account.Details = new string[] { "alice", "secret" };
        }

        /// <summary>
        /// If the 30-second delay finishes first, WhenAny returns the delay task and Assert.Same
        /// fails, so a missing event fails the test instead of hanging it.
        /// </summary>
        static async Task<T> Result<T>(TaskCompletionSource<T> done)
        {
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(30000)));
            return done.Task.Result;
        }

        static async Task<Account.AuthCode> Validate()
        {
            TaskCompletionSource<Account.AuthCode> done = new TaskCompletionSource<Account.AuthCode>();
            // TrySetResult rather than SetResult, so a second event for the same source does not
            // throw.
            Account.ValidationCompletedHandler handler = code => done.TrySetResult(code);
            // The handler is added before ValidateAccount runs so a quick answer is not missed,
            // and removed in finally so handlers from earlier calls do not pile up on the static
            // event.
            Account.ValidationCompleted += handler;
            try
            {
                Account.ValidateAccount();
                return await Result(done);
            }
            finally
            {
                Account.ValidationCompleted -= handler;
            }
        }

        [Fact]
        public void LogKeepsLastEntryAndAppNamesEntryAssembly()
        {
            // Only the most recent entry is kept, so after two calls LastLog shows the second.
            App.Log(ErrorCode.Warning, "first");
            App.Log(ErrorCode.Error, "second");
            Assert.Equal(ErrorCode.Error, App.LastLog.Code);
            Assert.Equal("second", App.LastLog.Message);

            string exe = Path.Combine(App.AppPath, App.BinaryName + ".exe");
            Version v = AssemblyName.GetAssemblyName(exe).Version;
            Assert.Equal(v.Major + "." + v.Minor, App.Version);
            Assert.Equal(v.Build, App.Build);
        }

        [Fact]
        public void AccountDetailsAreReadBackFromRegistry()
        {
            Account.Details = new string[] { "bob", "p@ss word" };
            // Clearing the private static _acc makes the next read of Details load again rather
            // than return the cached array.
            FieldInfo acc = typeof(Account).GetField("_acc", BindingFlags.NonPublic | BindingFlags.Static);
            acc.SetValue(null, null);
            Assert.Equal(new string[] { "bob", "p@ss word" }, Account.Details);

            // The password is not kept in plain text; one stored so before is still read.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\" + App.Vendor + "\\" + App.Name))
            {
                Assert.NotEqual("p@ss word", key.GetValue("password"));
                // Overwriting the stored value with plain text checks that such a value is still
                // accepted on the next read.
                key.SetValue("password", "plain");
            }
            acc.SetValue(null, null);
            Assert.Equal(new string[] { "bob", "plain" }, Account.Details);
        }

        [Fact]
        public async Task ValidateAccountGivesOkFailOrError()
        {
            Assert.Equal(Account.AuthCode.OK, await Validate());
            Assert.Equal(Account.AuthCode.OK, Account.AuthStatus);

            Account.Details = new string[] { "alice", "wrong" };
            Assert.Equal(Account.AuthCode.Fail, await Validate());

            // FreePort hands back a port whose listener was stopped, so nothing answers there and
            // the request itself fails, which must give Error rather than Fail.
            App.Server = "http://127.0.0.1:" + ServerFixture.FreePort() + "/_app-ctrl";
            Assert.Equal(Account.AuthCode.Error, await Validate());
            Assert.Equal(Account.AuthCode.Error, Account.AuthStatus);
        }

        [Fact]
        public async Task CheckUpdatesWithNoNewerBuildCompletes()
        {
            // The stand-in serves the test host's own build, so no update starts.
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            Updater.UpdateCompleted handler = () => done.TrySetResult(true);
            Updater.UpdateCompletedHandler += handler;
            try
            {
                Updater.CheckUpdates();
                Assert.True(await Result(done));
            }
            finally
            {
                Updater.UpdateCompletedHandler -= handler;
            }
        }

        [Fact]
        public void UpdateUpdaterReplacesUpdater()
        {
            // App.AppPath is the test host's folder here; the files are removed afterwards.
            string updater = Path.Combine(App.AppPath, Updater.UpdateBinary + ".exe");
            // Writing both files puts a .utemp copy beside the updater; after UpdateUpdater the
            // updater must hold the new text and the .utemp copy must be gone.
            File.WriteAllText(updater, "old");
            File.WriteAllText(updater + ".utemp", "new");
            try
            {
                Updater.UpdateUpdater();
                Assert.Equal("new", File.ReadAllText(updater));
                Assert.False(File.Exists(updater + ".utemp"));
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup works whether or not
                // the update moved the files.
                File.Delete(updater);
                File.Delete(updater + ".utemp");
            }
        }

        [Fact]
        public void SendCtrlCommandGivesAnswerOrNullAndLog()
        {
            Assert.Equal("OK\r\n" + App.Build + "\r\n", Net.SendCtrlCommand("build"));
            Assert.StartsWith("ERR:", Net.SendCtrlCommand("unknown", "x"));

            App.Server = "http://127.0.0.1:" + ServerFixture.FreePort() + "/_app-ctrl";
            // Only a request that cannot reach a server gives null, with the cause left in
            // App.LastLog.
            Assert.Null(Net.SendCtrlCommand("build"));
            Assert.StartsWith("Command net failure", App.LastLog.Message);
        }

        [Fact]
        public void UrlEncodeKeepsSafeCharsAndEscapesOthers()
        {
            // Letters, digits and - _ . , ( ) are kept, a space becomes +, and other characters
            // become %XX in upper case.
            Assert.Equal("a-b_c.d,(e)+p%40ss%26x%3D1", Net.UrlEncode("a-b_c.d,(e) p@ss&x=1"));
            // Characters are escaped by their UTF-8 bytes: é is C3 A9, and the code point after
            // it, a surrogate pair in the C# string, becomes one four-byte sequence.
            Assert.Equal("z%C3%A9%F0%9F%94%91", Net.UrlEncode("z\u00E9\U0001F511"));
        }

        [Fact]
        public void GeoLooksUpSignedAddress()
        {
            Geo.Server = url;
            Geo.ApiKey = "key";
            Geo.Secret = "shh";
            Assert.Equal("4.2.2.0,4.2.2.255,US,Broomfield", Geo.IpInfo());

            Geo.Secret = "wrong";
            Assert.Null(Geo.IpInfo());
        }
    }
}
