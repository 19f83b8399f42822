/*
 * Turns each PDF path given as an argument into a file of its extracted text, named by appending
 * .txt, so a.pdf becomes a.pdf.txt.
 */
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System;
using System.IO;
using System.Text;

namespace ReadTextFromPdf
{
	class Program
	{
		static void Main(string[] args)
		{
			foreach (var filename in args)
			{
				if (!File.Exists(filename))
				{
					// A missing path is skipped and the run goes on with the next one.
					continue;
				}

				var content = ReadPdfFile(filename);
				File.WriteAllText(filename + ".txt", content);
			}
		}
		
		public static string ReadPdfFile(string fileName)
		{
			StringBuilder sb = new StringBuilder();

			PdfReader pdfReader = new PdfReader(fileName);
			// Pages are numbered from 1, so the bound is inclusive.
			for (int page = 1; page <= pdfReader.NumberOfPages; page++)
			{
				ITextExtractionStrategy its = new SimpleTextExtractionStrategy();

				var pdfText = PdfTextExtractor.GetTextFromPage(pdfReader, page, its);

				// Page texts are joined with no separator between them.
				sb.Append(pdfText);
			}
			pdfReader.Close();

			return sb.ToString();
		}
	}
}
