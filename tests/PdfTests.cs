using Dravilor.Osgb.Client.Net.Process;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Tests
{
    public class PdfTests : Job
    {
        static void WritePdf(string path, params string[][] pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var lines in pages)
            {
                var page = builder.AddPage(595, 842);
                for (int i = 0; i < lines.Length; i++)
                    page.AddText(lines[i], 12, new PdfPoint(50, 700 - 20 * i), font);
            }
            File.WriteAllBytes(path, builder.Build());
        }

        static int PageCount(byte[] pdf)
        {
            using (var document = PdfDocument.Open(pdf))
                return document.NumberOfPages;
        }

        [Fact]
        public void ReadTextFromPdfWritesEachPdfsTextAndSkipsAMissingPath()
        {
            WritePdf("a.pdf", new[] { "first line", "second line" }, new[] { "second page" });
            WritePdf("b.pdf", new[] { "other file" });

            Run(typeof(ReadTextFromPdf.Program), "a.pdf", "missing.pdf", "b.pdf");

            Assert.Equal("first line\nsecond linesecond page", File.ReadAllText("a.pdf.txt"));
            Assert.Equal("other file", File.ReadAllText("b.pdf.txt"));
            Assert.False(File.Exists("missing.pdf.txt"));
        }

        [Fact]
        public void CreatePdfGivesAPagePerImageAndLeavesNoTemporaryFile()
        {
            var assemblyFolder = Path.GetDirectoryName(typeof(TarayiciProcess).Assembly.Location);
            Func<string[]> pdfsNearAssembly = () => Directory.GetFiles(assemblyFolder, "*.pdf")
                .Concat(Directory.GetFiles(Path.GetDirectoryName(assemblyFolder), "*.pdf")).ToArray();
            var before = pdfsNearAssembly();

            var pdf = TarayiciProcess.CreatePdf(new List<Image> { new Bitmap(40, 60), new Bitmap(60, 40) });

            Assert.Equal(2, PageCount(pdf));
            Assert.Equal(before, pdfsNearAssembly());
        }

        [Fact]
        public void TarayiciAcWritesTheScannedPagesToIdPdf()
        {
            var pages = Directory.CreateDirectory("pages").FullName;
            new Bitmap(30, 40).Save(Path.Combine(pages, "1.png"), ImageFormat.Png);
            new Bitmap(40, 30).Save(Path.Combine(pages, "2.png"), ImageFormat.Png);
            Environment.SetEnvironmentVariable("SCANNER_PAGES", pages);
            try
            {
                Run(typeof(Dravilor.Osgb.Client.Net.Program), "http://127.0.0.1/", "TarayiciAc", "7");
            }
            finally
            {
                Environment.SetEnvironmentVariable("SCANNER_PAGES", null);
            }

            Assert.Equal(2, PageCount(File.ReadAllBytes("7.pdf")));
        }
    }
}
