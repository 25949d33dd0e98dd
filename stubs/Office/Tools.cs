// Stand-in helper for Word.cs and Acrobat.cs: runs LibreOffice and Ghostscript, which do the
// conversions that Word and Acrobat would do.
using System;
using System.Diagnostics;
using System.IO;

namespace CyveTra.Stubs
{
    static class Tools
    {
        // Two soffice runs on one profile clash, so runs go one at a time.
        static readonly object busy = new object();

        public static void Run(string file, string args)
        {
            lock (busy)
            {
                ProcessStartInfo psi = new ProcessStartInfo(file, args);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                using (Process p = Process.Start(psi))
                {
                    var err = p.StandardError.ReadToEndAsync();
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0)
                        throw new Exception(file + " failed: " + err.Result);
                }
            }
        }

        // soffice --convert-to into a fresh folder, then the result is moved to dest.
        public static void Soffice(string src, string dest, string format, string filter = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                Run("soffice", "--headless " + (filter == null ? "" : "--infilter=" + filter + " ")
                    + "--convert-to " + format + " --outdir \"" + dir + "\" \"" + src + "\"");
                File.Copy(Path.Combine(dir, Path.GetFileNameWithoutExtension(src) + "." + format), dest, true);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        public static void Gs(string src, string dest, string device)
        {
            Run("gs", "-q -dSAFER -r150 -sDEVICE=" + device + " -o \"" + dest + "\" \"" + src + "\"");
        }
    }
}
