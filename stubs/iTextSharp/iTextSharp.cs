// Stand-in for iTextSharp, which is not served here: only the members that ReadTextFromPdf and
// Dravilor.Osgb.Client call, handing the reading and building of PDFs on to PdfPig.
using System;
using System.Drawing.Imaging;
using System.IO;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Writer;

namespace iTextSharp.text
{
    public class Rectangle
    {
        public Rectangle(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }
        public float Height { get; }
    }

    public static class PageSize
    {
        public static readonly Rectangle A4 = new Rectangle(595, 842);
    }

    public class Image
    {
        internal byte[] Bytes;
        internal ImageFormat Format;
        internal float X, Y, Width, Height;

        public static Image GetInstance(System.Drawing.Image image, ImageFormat format)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, format);
                return new Image { Bytes = stream.ToArray(), Format = format, Width = image.Width, Height = image.Height };
            }
        }

        public void ScaleToFit(Rectangle rectangle)
        {
            float scale = Math.Min(rectangle.Width / Width, rectangle.Height / Height);
            Width *= scale;
            Height *= scale;
        }

        public void SetAbsolutePosition(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Pages are made as images arrive; Close writes the PDF to the writer's stream and closes it.
    /// </summary>
    public class Document
    {
        internal Stream Output;
        readonly PdfDocumentBuilder builder = new PdfDocumentBuilder();
        PdfPageBuilder page;

        /// <summary>
        /// Unlike iTextSharp, which uses the four margins to lay out flowing content, this stub
        /// ignores them and keeps only the page size.
        /// </summary>
        public Document(Rectangle pageSize, float marginLeft, float marginRight, float marginTop, float marginBottom)
        {
            PageSize = pageSize;
        }

        public Rectangle PageSize { get; }

        public void Open()
        {
        }

        public void Add(Image image)
        {
            if (page == null)
                page = builder.AddPage(PageSize.Width, PageSize.Height);
            var placement = new PdfRectangle(image.X, image.Y, image.X + image.Width, image.Y + image.Height);
            if (image.Format.Equals(ImageFormat.Jpeg))
                page.AddJpeg(image.Bytes, placement);
            else
                page.AddPng(image.Bytes, placement);
        }

        /// <summary>An empty page stays the current one, so no blank page is added.</summary>
        public void NewPage()
        {
            page = null;
        }

        public void Close()
        {
            var bytes = builder.Build();
            Output.Write(bytes, 0, bytes.Length);
            Output.Close();
        }
    }
}

namespace iTextSharp.text.pdf
{
    public class PdfWriter
    {
        public static PdfWriter GetInstance(Document document, Stream os)
        {
            document.Output = os;
            return new PdfWriter();
        }
    }

    public class PdfReader
    {
        internal readonly PdfDocument Document;

        public PdfReader(string filename)
        {
            Document = PdfDocument.Open(filename);
        }

        public int NumberOfPages => Document.NumberOfPages;

        public void Close()
        {
            Document.Dispose();
        }
    }
}

namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
    }

    public class SimpleTextExtractionStrategy : ITextExtractionStrategy
    {
    }

    public static class PdfTextExtractor
    {
        /// <summary>The page's text in the order it is drawn, a line break between lines.</summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            // Unlike iTextSharp, which lets the strategy decide how text pieces are joined, this
            // stub ignores the strategy argument and always returns PdfPig's content-order text.
            return ContentOrderTextExtractor.GetText(reader.Document.GetPage(pageNumber));
        }
    }
}
