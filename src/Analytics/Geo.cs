/*
 * Sends a signed request to a remote IP lookup service and returns the raw response text, or null
 * when the request fails. IpInfo builds the signature by hashing the key, the secret and the
 * current Unix seconds through MD5GenerateHash, adds the key and the signature to the query
 * string, and reads the whole response body.
 */
using System;
using System.Linq;
using System.Text;

using System.Net;
using System.Security.Cryptography;
using System.IO;

namespace CyveTra.Analytics
{
    public static class Geo
    {
        /// <summary>
        /// IpInfo reads these fields each time it is called, so they need to be assigned before it
        /// runs; if they are left empty, the hash covers only the timestamp.
        /// </summary>
        public static string ApiKey = "";
        public static string Secret = "";
        public static string Server = "http://api.quova.com";

        public static string IpInfo()
        {

            // Generate the request signature.
            string signature = MD5GenerateHash(ApiKey + Secret + (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);

            // Specify which Ip Address to look up.
            string url = Server + "/v1/ipinfo/4.2.2.2?apikey=" + ApiKey + "&sig=" + signature;

            // Send request.
            string result = null;
            try
            {
                HttpWebRequest wr = WebRequest.Create(url) as HttpWebRequest;
                using (HttpWebResponse hr = wr.GetResponse() as HttpWebResponse)
                using (StreamReader sr = new StreamReader(hr.GetResponseStream()))
                    result = sr.ReadToEnd();
            }
            catch (Exception)
            {
                // Any failure while creating the request, connecting or reading the response gives
                // null, not an exception.
                result = null;
            }
            return result;
            
        }

        // Retrieves md5 hash from given input.
        private static string MD5GenerateHash(string txt)
        {
            MD5 md5_provider = MD5.Create();
            byte[] hash_bytes = md5_provider.ComputeHash(Encoding.Default.GetBytes(txt));
            StringBuilder string_builder = new StringBuilder();

            for (int i = 0; i < hash_bytes.Length; i++)
            {
                // x2 writes each byte as two lowercase hex digits, so the 16-byte digest becomes a
                // 32-character string; a byte of 10 becomes "0a".
                string_builder.Append(hash_bytes[i].ToString("x2"));
            }

            return string_builder.ToString();
        }        
    }
}
