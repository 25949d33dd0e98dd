// Stand-in for the vendor's control server (App.Server) and for the geo-IP service that
// Analytics.Geo asks, bound to 127.0.0.1.
// Usage: CtrlServer.exe <port> <build> <user>:<password>[,<user>:<password>...] [<table.csv> <apikey> <secret>]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace CyveTra.Stubs
{
    static class Program
    {
        static string build;
        static Dictionary<string, string> accounts = new Dictionary<string, string>();
        static string[] table = new string[0];
        static string apiKey, secret;

        static void Main(string[] args)
        {
            build = args[1];
            foreach (string account in args[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = account.IndexOf(':');
                accounts[account.Substring(0, colon)] = account.Substring(colon + 1);
            }
            if (args.Length > 5)
            {
                table = File.ReadAllLines(args[3]);
                apiKey = args[4];
                secret = args[5];
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                int status = 200;
                string answer;
                try
                {
                    if (ctx.Request.HttpMethod == "POST")
                        answer = Command(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                    else
                        answer = Geo(ctx.Request, ref status);
                }
                catch (Exception e)
                {
                    status = 500;
                    answer = "ERR:" + e.Message;
                }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        // The form that IO.Net.SendCtrlCommand posts: action, param, username, password, id.
        static string Command(string form)
        {
            NameValueCollection f = HttpUtility.ParseQueryString(form);
            switch (f["action"])
            {
                case "validate":
                    string password;
                    if (!accounts.TryGetValue(f["username"] ?? "", out password) || password != f["password"])
                        return "ERR:unknown account or wrong password";
                    double challenge = double.Parse(f["param"]);
                    return Math.Floor((challenge * 27 % 13 + 9) / 3).ToString();
                case "build":
                    return "OK\r\n" + build + "\r\n";
                default:
                    return "ERR:unknown action";
            }
        }

        // GET /v1/ipinfo/<ip>?apikey=<key>&sig=<md5 of key, secret and Unix seconds>: the table's row
        // whose range (first two columns) holds the address.
        static string Geo(HttpListenerRequest request, ref int status)
        {
            const string route = "/v1/ipinfo/";
            status = 404;
            if (!request.Url.AbsolutePath.StartsWith(route))
                return "";
            if (apiKey == null || request.QueryString["apikey"] != apiKey || !Signed(request.QueryString["sig"]))
            {
                status = 403;
                return "";
            }
            uint ip = Number(request.Url.AbsolutePath.Substring(route.Length));
            foreach (string row in table)
            {
                string[] cols = row.Split(',');
                if (Number(cols[0]) <= ip && ip <= Number(cols[1]))
                {
                    status = 200;
                    return row;
                }
            }
            return "";
        }

        // A signature made within five minutes of now.
        static bool Signed(string sig)
        {
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            using (MD5 md5 = MD5.Create())
            {
                for (long t = now - 300; t <= now + 300; t++)
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(apiKey + secret + t));
                    if (BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant() == sig)
                        return true;
                }
            }
            return false;
        }

        static uint Number(string ip)
        {
            byte[] b = IPAddress.Parse(ip.Trim()).GetAddressBytes();
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }
    }
}
