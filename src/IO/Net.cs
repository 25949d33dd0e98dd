/*
 * Builds form-encoded requests to the application's control endpoint. UrlEncode escapes text for
 * the form body. SendCtrlCommand posts the action, the parameter, the stored username and password
 * and the app ID to App.Server, then returns the response, or null after logging a failure.
 */
using System;

using System.Net;
using System.Text;

using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


namespace CyveTra.IO
{
    public static class Net
    {
        public static string UrlEncode(string url)
        {
            string validchars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.,()";
            string res = "";

            for (int i = 0; i < url.Length; i++)
            {
                // A surrogate pair is one character, taken whole.
                string u = char.IsSurrogatePair(url, i) ? url.Substring(i++, 2) : url.Substring(i, 1);
                // A space becomes + and the listed characters pass through; anything else is
                // written as its UTF-8 bytes, so "&" gives %26 and "é" gives %C3%A9.
                if (u == " ")
                {
                    res += "+";
                }
                else if (validchars.IndexOf(u) != -1)
                {
                    res += u;
                }
                else
                {
                    // Each UTF-8 byte of the character is escaped.
                    foreach (byte ub in Encoding.UTF8.GetBytes(u))
                        res +=  "%" + ub.ToString("X2");
                }
            }
            return res;
        }

        public static string SendCtrlCommand(string action, string param="")
        {
            string result = null;

            WebClient wc = new WebClient();
            try
            {
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                // Reading Account.Details here can hit the registry on first use; an exception
                // from that read or from the upload is logged and leaves result null.
                string srvCmd = "action=" + UrlEncode(action) + "&param=" + UrlEncode(param) + "&username=" + UrlEncode(Core.Account.Details[0]) + "&password=" + UrlEncode(Core.Account.Details[1]) + "&id=" + UrlEncode(Core.App.ID);
                result = wc.UploadString(Core.App.Server, srvCmd);
            }
            catch ( Exception e )
            {
                Core.App.Log(Core.ErrorCode.Error, "Command net failure: "+e.Message);
            }

            // Reached on both paths, because the catch does not rethrow.
            wc.Dispose();
            return result;
        }
    }
}
