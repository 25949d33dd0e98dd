// Stand-in for the Acrobat interop assembly (namespace Acrobat): only the members that
// CyveTra.IO.DocumentConverter.PdfToX calls. The document's SaveAs hands the work on to
// Ghostscript (images, ps, eps) and LibreOffice's PDF import (doc, rtf).
using System;
using System.IO;
using CyveTra.Stubs;

namespace Acrobat
{
    public class AcroApp
    {
        public void Hide()
        {
        }

        // No Acrobat process runs behind it, so Exit has nothing to end.
        public bool Exit()
        {
            return true;
        }
    }

    public class AcroPDDoc
    {
        string path;

        public bool Open(string path)
        {
            this.path = path;
            return File.Exists(path);
        }

        public object GetJSObject()
        {
            return new JSObject(path);
        }

        public bool Close()
        {
            return true;
        }
    }

    // The object that GetJSObject hands out; PdfToX calls SaveAs on it through reflection.
    public class JSObject
    {
        string path;

        public JSObject(string path)
        {
            this.path = path;
        }

        public void SaveAs(string dest, string conversion)
        {
            string ext = conversion.Substring(conversion.LastIndexOf('.') + 1);
            if (ext == "doc" || ext == "rtf")
            {
                Tools.Soffice(path, dest, ext, "writer_pdf_import");
                return;
            }
            if (ext == "ps")
            {
                Tools.Gs(path, dest, "ps2write");
                return;
            }

            string device;
            switch (ext)
            {
                case "jpeg": device = "jpeg"; break;
                case "png": device = "png16m"; break;
                case "tiff": device = "tiff24nc"; break;
                case "eps": device = "eps2write"; break;
                default: throw new NotSupportedException("Unknown conversion " + conversion);
            }

            // Every page goes to <name>_Page_<n>.<ext>; a single page is then moved to dest.
            string pages = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dest)), Path.GetFileNameWithoutExtension(dest) + "_Page_");
            string destExt = Path.GetExtension(dest);
            Tools.Gs(path, pages + "%d" + destExt, device);
            if (!File.Exists(pages + "2" + destExt))
            {
                File.Delete(dest);
                File.Move(pages + "1" + destExt, dest);
            }
        }
    }
}
