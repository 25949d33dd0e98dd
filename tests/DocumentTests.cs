/*
 * Runs DocumentConverter on a small two-page RTF and checks each output by its leading bytes or by
 * text it contains. xUnit builds the class anew for each test, so every test gets its own
 * temporary folder, which Dispose deletes with all outputs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using CyveTra.IO;
using Xunit;

namespace CyveTra.Tests
{
    public class DocumentTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string rtf;

        // A two-page document.
        public DocumentTests()
        {
            Directory.CreateDirectory(dir);
            rtf = Path.Combine(dir, "letter.rtf");
            // \page splits the text into two pages, which the PDF tests rely on to get numbered
            // page files.
            File.WriteAllText(rtf, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs48 Page one\page Page two\par}");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // The file's bytes as text.
        string Text(string file)
        {
            // Code page 28591 maps each byte to the char of the same value, so byte signatures
            // such as D0 CF 11 E0 compare as written.
            return Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(Path.Combine(dir, file)));
        }

        [Fact]
        public void DocToGivesEachFormat()
        {
            DocumentConverter.DocToDocx(rtf, Path.Combine(dir, "out.docx"));
            DocumentConverter.DocToDoc(rtf, Path.Combine(dir, "out.doc"));
            DocumentConverter.DocToPdf(rtf, Path.Combine(dir, "out.pdf"));
            DocumentConverter.DocToRtf(rtf, Path.Combine(dir, "out.rtf"));
            DocumentConverter.DocToXps(rtf, Path.Combine(dir, "out.xps"));

            Assert.StartsWith("PK", Text("out.docx"));
            Assert.Contains("word/document.xml", Text("out.docx"));
            Assert.StartsWith("\xD0\xCF\x11\xE0", Text("out.doc"));
            Assert.StartsWith("%PDF", Text("out.pdf"));
            Assert.StartsWith("{\\rtf", Text("out.rtf"));
            Assert.StartsWith("PK", Text("out.xps"));
            Assert.Contains(".fpage", Text("out.xps"));
        }

        [Fact]
        public void PdfToPngPagesCompileIntoOneImage()
        {
            string pdf = Path.Combine(dir, "letter.pdf");
            string png = Path.Combine(dir, "letter.png");
            DocumentConverter.DocToPdf(rtf, pdf);
            DocumentConverter.PdfToPng(pdf, png);

            int pageHeight;
            using (Bitmap page = new Bitmap(Path.Combine(dir, "letter_Page_1.png")))
                pageHeight = (int)Math.Round(1800.0 * page.Height / page.Width);
            // Two pages leave letter_Page_1.png and letter_Page_2.png beside the target;
            // CompilePages stacks them into letter.png and deletes the page files.
            Assert.True(File.Exists(Path.Combine(dir, "letter_Page_2.png")));

            DocumentConverter.CompilePages(png);
            using (Bitmap stack = new Bitmap(png))
            {
                Assert.Equal(1800, stack.Width);
                Assert.Equal(2 * pageHeight, stack.Height);
            }
            Assert.False(File.Exists(Path.Combine(dir, "letter_Page_1.png")));
        }

        [Fact]
        public void PdfToGivesEachFormat()
        {
            string pdf = Path.Combine(dir, "letter.pdf");
            DocumentConverter.DocToPdf(rtf, pdf);
            DocumentConverter.PdfToRtf(pdf, Path.Combine(dir, "out.rtf"));
            DocumentConverter.PdfToDoc(pdf, Path.Combine(dir, "out.doc"));
            DocumentConverter.PdfToPs(pdf, Path.Combine(dir, "out.ps"));
            DocumentConverter.PdfToJpeg(pdf, Path.Combine(dir, "out.jpg"));

            Assert.StartsWith("{\\rtf", Text("out.rtf"));
            Assert.Contains("Page two", Text("out.rtf"));
            Assert.StartsWith("\xD0\xCF\x11\xE0", Text("out.doc"));
            Assert.StartsWith("%!PS", Text("out.ps"));
            // The JPEG is checked in out_Page_2.jpg because both pages are written as numbered
            // files rather than to out.jpg.
            Assert.StartsWith("\xFF\xD8", Text("out_Page_2.jpg"));
        }
    }
}
