/*
 * These tests cover the ReadTextFromPdf program and TarayiciProcess's PDF building. They write
 * small PDFs with PdfPig, run the programs' entry points inside Job's per-test working directory,
 * and open the output again with PdfPig. One test starts a separate mono process so that its
 * locale can be forced.
 */
using Dravilor.Osgb.Client.Net.Process;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Tests
{
    public class PdfTests : Job
    {
        /// <summary>
        /// Each string array becomes one A4 page. Its lines are 12-point Helvetica, 20 points
        /// apart, starting at y 700, so the second line sits at y 680.
        /// </summary>
        static void WritePdf(string path, params string[][] pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var lines in pages)
            {
                var page = builder.AddPage(PageSize.A4);
                for (int i = 0; i < lines.Length; i++)
                    page.AddText(lines[i], 12, new PdfPoint(50, 700 - 20 * i), font);
            }
            File.WriteAllBytes(path, builder.Build());
        }

        [Fact]
        public void ReadTextFromPdfWritesEachPdfsTextAndSkipsAMissingPath()
        {
            WritePdf("a.pdf", new[] { "first line", "second line" }, new[] { "second page" });
            WritePdf("b.pdf", new[] { "other file" });

            // The missing path sits between two real files, which checks that it stops neither the
            // other file's output nor its own error from spreading.
            Run(typeof(ReadTextFromPdf.Program), "a.pdf", "missing.pdf", "b.pdf");

            // Lines within a page are joined by "\n", while pages are joined with nothing between
            // them, so "second line" runs straight into "second page".
            Assert.Equal("first line\nsecond linesecond page", File.ReadAllText("a.pdf.txt"));
            Assert.Equal("other file", File.ReadAllText("b.pdf.txt"));
            Assert.False(File.Exists("missing.pdf.txt"));
        }

        [Fact]
        public void ReadTextFromPdfKeepsCharactersOutsideTheSystemCodePage()
        {
            WritePdf("c.pdf", new[] { "Kırmızı" });

            // Under the C locale the system code page is ASCII, as on a machine with no locale set.
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + new Uri(typeof(ReadTextFromPdf.Program).Assembly.CodeBase).LocalPath + "\" c.pdf") { UseShellExecute = false };
            // Both variables are set because LC_ALL overrides LANG. Only the child process gets
            // the C locale; the test process keeps its own.
            start.EnvironmentVariables["LANG"] = start.EnvironmentVariables["LC_ALL"] = "C";
            System.Diagnostics.Process.Start(start).WaitForExit();

            Assert.Equal("Kırmızı", File.ReadAllText("c.pdf.txt"));
        }

        [Fact]
        public void CreatePdfGivesAPagePerImageAndLeavesNoTemporaryFile()
        {
            var assemblyFolder = Path.GetDirectoryName(new Uri(typeof(TarayiciProcess).Assembly.CodeBase).LocalPath);
            // PDFs in the assembly's folder and its parent are listed before and after CreatePdf.
            // Equal lists show that no temporary file was left there.
            Func<string[]> pdfsNearAssembly = () => Directory.GetFiles(assemblyFolder, "*.pdf")
                .Concat(Directory.GetFiles(Path.GetDirectoryName(assemblyFolder), "*.pdf")).ToArray();
            var before = pdfsNearAssembly();

            var pdf = TarayiciProcess.CreatePdf(new List<Image> { new Bitmap(40, 60), new Bitmap(60, 40) });

            using (var document = PdfDocument.Open(pdf))
            {
                Assert.Equal(2, document.NumberOfPages);
                // Scaled to fit A4 with its aspect ratio kept, at the bottom-left corner.
                var bounds = document.GetPage(1).GetImages().Single().Bounds;
                // The 40×60 bitmap scales by min(595/40, 842/60) = min(14.875, 14.033) = 14.033.
                // That makes it 561.3 wide and 842 high, placed at the origin.
                Assert.Equal(new[] { 0, 0, 561, 842 }, new[] { bounds.Left, bounds.Bottom, bounds.Width, bounds.Height }.Select(v => (int)Math.Round(v)));
            }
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
                // Clearing the variable in finally keeps a failing run from leaving it set for
                // later tests in the same process.
                Environment.SetEnvironmentVariable("SCANNER_PAGES", null);
            }

            // The PDF is named after the command's argument and written in the working directory.
            using (var document = PdfDocument.Open("7.pdf"))
                Assert.Equal(2, document.NumberOfPages);
        }
    }
}
