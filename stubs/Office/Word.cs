// Stand-in for the Word interop assembly (Microsoft.Office.Interop.Word): only the members that
// CyveTra.IO.DocumentConverter calls. SaveAs hands the work on to LibreOffice; XPS goes through a
// PDF and Ghostscript's xpswrite.
using System.IO;
using CyveTra.Stubs;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatDocument = 0,
        wdFormatRTF = 6,
        wdFormatXMLDocument = 12,
        wdFormatPDF = 17,
        wdFormatXPS = 18
    }

    public interface _Application
    {
        void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument);
    }

    // No Word process runs behind it, so Quit has nothing to end.
    public class Application : _Application
    {
        public Documents Documents = new Documents();

        public void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
        }
    }

    public class Documents
    {
        /// <summary>
        /// Only fileName is used; the stub ignores readOnly, visible and the other arguments and
        /// does not check the file, while Word honours them and fails on a missing file.
        /// </summary>
        public _Document Open(ref object fileName, ref object a2, ref object readOnly, ref object a4,
            ref object a5, ref object a6, ref object a7, ref object a8, ref object a9, ref object a10,
            ref object a11, ref object visible, ref object a13, ref object a14, ref object a15, ref object a16)
        {
            return new _Document((string)fileName);
        }
    }

    public class _Document
    {
        string path;

        public _Document(string path)
        {
            this.path = path;
        }

        public void Activate()
        {
        }

        public void SaveAs(ref object fileName, ref object fileFormat, ref object a3, ref object a4,
            ref object a5, ref object a6, ref object a7, ref object a8, ref object a9, ref object a10,
            ref object a11, ref object a12, ref object a13, ref object a14, ref object a15, ref object a16)
        {
            string dest = (string)fileName;
            switch ((WdSaveFormat)fileFormat)
            {
                case WdSaveFormat.wdFormatDocument:
                    Tools.Soffice(path, dest, "doc");
                    break;
                case WdSaveFormat.wdFormatRTF:
                    Tools.Soffice(path, dest, "rtf");
                    break;
                case WdSaveFormat.wdFormatXMLDocument:
                    Tools.Soffice(path, dest, "docx");
                    break;
                case WdSaveFormat.wdFormatPDF:
                    Tools.Soffice(path, dest, "pdf");
                    break;
                case WdSaveFormat.wdFormatXPS:
                    string pdf = dest + ".pdf";
                    Tools.Soffice(path, pdf, "pdf");
                    Tools.Gs(pdf, dest, "xpswrite");
                    File.Delete(pdf);
                    break;
            }
        }

        /// <summary>
        /// Does nothing here; in Word, Close closes the document.
        /// </summary>
        public void Close(ref object saveChanges, ref object a2, ref object a3)
        {
        }
    }
}
