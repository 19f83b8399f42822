/*
 * Turns a list of in-memory images into PDF bytes, one image per A4 page. It writes the PDF
 * through a temporary file placed beside the executing assembly, then reads the file back and
 * deletes it. Any failure while adding pages is swallowed, and the document is still closed, so
 * the caller gets whatever was written, or null if no file exists.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace Dravilor.Osgb.Client.Net.Process
{
    static class TarayiciProcess
    {
        public static byte[] CreatePdf(List<System.Drawing.Image> imageList)
        {
            // Stays null when the temporary file was never created, and that null is what the
            // caller receives.
            byte[] bPdf = null;
            // Margins are 10 left, 10 right, 100 top and 0 bottom, but each image is placed at an
            // absolute position and scaled to the full page size, so the margins do not limit it.
            Document doc = new Document(iTextSharp.text.PageSize.A4, 10, 10, 100, 0);
            var guid = Guid.NewGuid().ToString();
            // A fresh GUID as the file name keeps concurrent runs from overwriting each other;
            // CodeBase is a URI, so it is converted to a local path first.
            string fileTmp = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) + "\\" + guid + ".pdf";
            PdfWriter.GetInstance(doc, new FileStream(fileTmp, FileMode.Create));

            doc.Open();
            try
            {
                foreach (System.Drawing.Image img in imageList)
                {
                    // Each image is converted as JPEG, scaled to fit the page while keeping its
                    // aspect ratio, anchored at the bottom-left corner (0,0), and followed by a
                    // page break.
                    iTextSharp.text.Image pdfImage = iTextSharp.text.Image.GetInstance(img, ImageFormat.Jpeg);
                    pdfImage.ScaleToFit(doc.PageSize);
                    pdfImage.SetAbsolutePosition(0, 0);
                    doc.Add(pdfImage);
                    doc.NewPage();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    // The file is read only after Close so that the writer has flushed the
                    // finished PDF.
                    doc.Close();
                }
                catch (Exception) { }
            }
            if (File.Exists(fileTmp))
            {
                bPdf = File.ReadAllBytes(fileTmp);
                try
                {
                    // If the delete fails, the bytes are still returned and the temporary file
                    // stays on disk.
                    File.Delete(fileTmp);
                }
                catch (Exception) { }
            }
            return bPdf;
        }
    }
}
