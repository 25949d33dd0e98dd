/*
 * Converts documents between formats by driving external applications and imaging libraries.
 * DocToX opens a Word document through Word automation and saves it again in a new format. Image
 * targets go first to a temporary XPS file, which XpsToX renders page by page with WPF and encodes
 * as one image per page. PdfToX saves PDFs again through the Acrobat JavaScript object.
 * CompilePages takes the numbered page images written for a multi-page document, scales each one
 * to 1800 pixels wide, stacks them vertically into one PNG and deletes the page files.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.IO.Packaging;

using System.Drawing;
using System.Drawing.Imaging;

using System.Drawing.Drawing2D;

using System.Windows.Forms;

using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

using System.Windows.Media.Imaging;


using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Reflection;

namespace CyveTra.IO
{
    public static class DocumentConverter
    {

        /* Doc to ... */
        private static void DocToX(string src, string dest, Microsoft.Office.Interop.Word.WdSaveFormat f)
        {
            // Each call starts its own Word instance, which the finally block quits even when
            // opening or saving throws.
            var app = new Microsoft.Office.Interop.Word.Application();
            Microsoft.Office.Interop.Word._Document doc = null;

            try
            {
                // Open original file and save as new format
                object ofn = src;
                object oTrue = true;
                object nullobj = System.Reflection.Missing.Value;
                // The third argument, ReadOnly, and the twelfth, Visible, are true, and
                // Missing.Value leaves every other option at its default; the source stays
                // unchanged because the result goes to dest through SaveAs.
                doc = app.Documents.Open(
                    ref ofn,
                    ref nullobj, ref oTrue, ref nullobj, ref nullobj, ref nullobj,
                    ref nullobj, ref nullobj, ref nullobj, ref nullobj, ref nullobj,
                    ref oTrue, ref nullobj, ref nullobj, ref nullobj, ref nullobj);
                doc.Activate();
                object OutputFileName = dest;
                object fileFormat = f;
                object missing = Type.Missing;
                // The format argument alone decides what Word writes, and dest's extension is not
                // checked against it, so a .docx path given to DocToPdf still receives PDF data.
                doc.SaveAs(ref OutputFileName, ref fileFormat, ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            }
            finally
            {
                // Close the Word document, also after an error, then quit the Word application.
                // app has to be cast to type _Application so that it will find the correct Quit method.
                object saveChanges = false;
                object oMissing = System.Reflection.Missing.Value;
                // doc is still null when Open throws, and then only the application is quit.
                if (doc != null)
                    doc.Close(ref saveChanges, ref oMissing, ref oMissing);
                ((Microsoft.Office.Interop.Word._Application)app).Quit(ref saveChanges, ref oMissing, ref oMissing);
            }
        }

        public static void DocToDocx(string src, string dest)
        {
            DocToX(src, dest, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXMLDocument);
        }

        public static void DocToDoc(string src, string dest)
        {
            DocToX(src, dest, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument);
        }

        public static void DocToPdf(string src, string dest)
        {
            DocToX(src, dest, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF);
        }

        public static void DocToXps(string src, string dest)
        {
            DocToX(src, dest, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS);
        }

        public static void DocToRtf(string src, string dest)
        {
            DocToX(src, dest, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatRTF);
        }

        /// <summary>
        /// The document goes through a temporary XPS file, and disposing the TemporaryFile deletes
        /// it after XpsToPng has read it; DocToTiff and DocToJpeg follow the same steps.
        /// </summary>
        public static void DocToPng(string src, string dest)
        {
            using ( IO.TemporaryFile xpsTemp = new IO.TemporaryFile() ) {
                DocToXps(src, xpsTemp.FilePath);
                XpsToPng(xpsTemp.FilePath, dest);
            }
        }

        public static void DocToTiff(string src, string dest)
        {
            using (IO.TemporaryFile xpsTemp = new IO.TemporaryFile())
            {
                DocToXps(src, xpsTemp.FilePath);
                XpsToTiff(xpsTemp.FilePath, dest);
            }
        }

        public static void DocToJpeg(string src, string dest)
        {
            using (IO.TemporaryFile xpsTemp = new IO.TemporaryFile())
            {
                DocToXps(src, xpsTemp.FilePath);
                XpsToJpeg(xpsTemp.FilePath, dest);
            }
        }

        /* XPS to X */
        public static void XpsToX(string src, string dest, string ext)
        {
            // readonly access to file
            XpsDocument xpsDoc = new XpsDocument(src, FileAccess.Read);
            
            try
            {
                // get the fixed document sequence
                FixedDocumentSequence fds = xpsDoc.GetFixedDocumentSequence();
                DocumentPaginator paginator = fds.DocumentPaginator;
                int pageCount = paginator.PageCount;

                for (int i = 0; i < pageCount; i++)
                {
                    // get the target page
                    DocumentPage page = paginator.GetPage(i);

                    // get the visual of the page
                    Visual pageVisual = page.Visual;
                
                    // convert the visual to bitmapsource
                    FrameworkElement element = (FrameworkElement)pageVisual;
                    // Rendering at 96 DPI makes the pixel size equal the page size in
                    // device-independent units, so a page 816 units wide gives an 816-pixel image.
                    RenderTargetBitmap rtb = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Default);
                    rtb.Render(element);

                    // encode as selected
                    BitmapEncoder encoder=null;
                    // Only the five listed ext values pick an encoder; any other value leaves it
                    // null, and the method returns on the first page without writing a file.
                    if (ext == "png")
                        encoder = new PngBitmapEncoder();
                    else if (ext == "tiff")
                        encoder = new TiffBitmapEncoder();
                    else if (ext == "bmp")
                        encoder = new BmpBitmapEncoder();
                    else if (ext == "jpeg")
                        encoder = new JpegBitmapEncoder();
                    else if (ext == "gif")
                        encoder = new GifBitmapEncoder();

                    if (encoder == null)
                        return;
                
                    // A new encoder is made for each page, so each output file holds a single
                    // frame.
                    encoder.Frames.Add(BitmapFrame.Create(rtb));

                    if (pageCount > 1)
                    {
                        // When there are several pages, dest supplies only the folder and the base
                        // name: for out\doc.png, page 2 is written to out\doc_Page_2.png, while a
                        // one-page document is written to dest itself.
                        String newDest = Path.Combine(Path.GetDirectoryName(dest), Path.GetFileNameWithoutExtension(dest) + "_Page_" + (i + 1).ToString() + "." + ext);
                        using (Stream stream = File.Create(newDest))
                        {
                            encoder.Save(stream);
                            stream.Close();
                        }
                    }
                    else
                    {
                        using (Stream stream = File.Create(dest))
                        {
                            encoder.Save(stream);
                            stream.Close();
                        }
                    }

                }
            }
            finally
            {
                // closed also when a page fails or the format is unknown
                xpsDoc.Close();
            }
        }

        /// <summary>
        /// Each wrapper fixes the ext that picks the encoder and the extension of the page files.
        /// </summary>
        public static void XpsToPng(string src, string dest) { XpsToX(src, dest, "png"); }
        public static void XpsToTiff(string src, string dest) { XpsToX(src, dest, "tiff"); }
        public static void XpsToBmp(string src, string dest) { XpsToX(src, dest, "bmp"); }
        public static void XpsToJpeg(string src, string dest) { XpsToX(src, dest, "jpeg"); }
        public static void XpsToGif(string src, string dest) { XpsToX(src, dest, "gif"); }

        /* PDF to X */

        private static void PdfToX(string src, string dest, string ext)
        {
            // The Acrobat application is created and hidden for the conversion, then exited at the
            // end.
            Acrobat.AcroApp app = new Acrobat.AcroApp();
            app.Hide();

            Acrobat.AcroPDDoc pdfdoc = new Acrobat.AcroPDDoc();

            //open PDF
            pdfdoc.Open(src);

            try
            {
                // acrobat object
                Object jso;
                jso = pdfdoc.GetJSObject();
                // The second SaveAs argument is a conversion ID built from ext, so "png" becomes
                // com.adobe.acrobat.png; dest's own extension is not changed.
                Object[] saveParam = new Object[] { dest, "com.adobe.acrobat." + ext };
                Type doctype = jso.GetType();
                // SaveAs is called by late binding through reflection on the object that
                // GetJSObject returns.
                doctype.InvokeMember("SaveAs", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, jso, saveParam);

            }
            catch (Exception ex)
            {
                // A failed save is shown in a message box and not rethrown; InvokeMember wraps the
                // script error, so the inner message is shown when there is one.
                System.Windows.Forms.MessageBox.Show("PDF save error: " + (ex.InnerException ?? ex).Message);
            }

            pdfdoc.Close();
            app.Exit();
        }

        public static void PdfToJpeg(String src, String dest) { PdfToX(src, dest, "jpeg"); }
        public static void PdfToPng(String src, String dest) { PdfToX(src, dest, "png"); }
        public static void PdfToTiff(String src, String dest) { PdfToX(src, dest, "tiff"); }
        public static void PdfToPs(String src, String dest) { PdfToX(src, dest, "ps"); }
        /// <summary>
        /// Targets that are not images, such as doc, rtf or ps, take the same SaveAs path, and only
        /// the conversion ID differs.
        /// </summary>
        public static void PdfToDoc(String src, String dest) { PdfToX(src, dest, "doc"); }       
        public static void PdfToRtf(String src, String dest) { PdfToX(src, dest, "rtf"); }
        public static void PdfToEps(String src, String dest) { PdfToX(src, dest, "eps"); }

        public static void CompilePages(string fn)
        {
            // fn names the combined output, and its extension is also the one searched for on page
            // files, so report.png gathers report_Page_1.png, report_Page_2.png and so on, the
            // names XpsToX writes.
            string ext = System.IO.Path.GetExtension(fn);
            List<Bitmap> pages = new List<Bitmap>();

           string baseName = System.IO.Path.Combine( System.IO.Path.GetDirectoryName(fn), System.IO.Path.GetFileNameWithoutExtension(fn) );

            // Load bitmap, resample, add to stack
            string currentFn;
            // number starts at 1 to match the page names, and the scan stops at the first missing
            // number, so a gap ends it; width and height build up the size of the stacked image.
            int number = 1, width = 0, height = 0;

            // for each page
            while (System.IO.File.Exists( (currentFn = baseName +  "_Page_" + number.ToString() + ext) ) )
            {
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(currentFn);
                double factor = (double)bitmap.Height / bitmap.Width;

                // Setup fix variables for resizing
                int fixedWidth = 1800;
                // The height keeps the page's aspect ratio, so a page of 1000 by 1414 becomes 1800
                // by 2545.
                int fixedHeight = (int)Math.Round(fixedWidth * factor);

                // Resample image
                Bitmap resampled = Resample(bitmap, fixedWidth, fixedHeight);
                // The source bitmap is disposed before its file is deleted, because a Bitmap
                // opened from a file keeps that file locked.
                bitmap.Dispose();
                System.IO.File.Delete(currentFn);

                // Calculate total height and width of image
                height += resampled.Height;
                // Every resampled page is 1800 wide, so width ends at 1800, and height is the sum
                // of the page heights.
                width = Math.Max(width, resampled.Width);

                // Push to stack and increase counter
                pages.Add(resampled);
                number++;
            }

            // When no page file is found, nothing is written and fn stays as it was.
            if (pages.Count > 0)
            {
                // Create bitmap based on calculated total width and height
                System.Drawing.Bitmap stack = new System.Drawing.Bitmap(width, height);

                using (System.Drawing.Graphics grp = System.Drawing.Graphics.FromImage(stack))
                {
                    // Clear the graphics instance and set it to Black
                    grp.Clear(System.Drawing.Color.Black);

                    // Initialize variable to hold image offset
                    int offset = 0;

                    // Go through all pages
                    foreach (Bitmap page in pages)
                    {
                        // Add to graphics
                        grp.DrawImage(page, new System.Drawing.Rectangle(0, offset, page.Width, page.Height));
                        // Calculate new offset for next page to be pasted
                        offset += page.Height;
                    }
                }

                // Save bitmap in PNG format
                stack.Save(fn, System.Drawing.Imaging.ImageFormat.Png);

                // Release the stacked and resampled bitmaps
                stack.Dispose();
                // The resampled pages are kept until the stack has been drawn, and only then
                // disposed.
                foreach (Bitmap page in pages)
                    page.Dispose();
            }
        }

        /// <summary>
        /// Scales image to exactly width by height without keeping its aspect ratio; the source
        /// image is not disposed, and the caller owns the returned bitmap.
        /// </summary>
        public static Bitmap Resample(System.Drawing.Image image, int width, int height)
        {
            // Create new bitmap sised width, height
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, height);
            // Retrieve graphics from the new bitmap
            using (System.Drawing.Graphics grp = System.Drawing.Graphics.FromImage(bmp))
            {
                // Change quality of resized image
                grp.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                grp.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                grp.SmoothingMode = SmoothingMode.HighQuality;

                // Draw resized image onto bitmap and return instance
                grp.DrawImage(image, 0, 0, bmp.Width, bmp.Height);
            }

            return bmp;
        }
    }
}
