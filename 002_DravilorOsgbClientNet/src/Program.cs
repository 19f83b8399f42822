/*
 * Command-line entry point: the first argument is the web API base URL and the second selects a
 * command. The commands post a lab result, upload a PDF file, or open a scanner dialog and save
 * the scanned pages as a PDF. Async calls are blocked on with Wait so that Main stays synchronous.
 * Each run restarts a log file in the working directory and appends later entries to it;
 * exceptions that reach Main are logged there instead of ending the process with an error.
 */
using Dravilor.Osgb.Client.Net.Process;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

namespace Dravilor.Osgb.Client.Net
{
    class Program
    {
        TwainDotNet.Twain _twain;
        TwainDotNet.ScanSettings _settings;

        static void Main(string[] args)
        {
            try
            {
                // Passing reset=true truncates the log, so it only ever holds the current run.
                SetLog("Dravilor.Osgb.Client " + GetVersion() + " - Params:: " + string.Join(" ", args), true);
                Main2(args);
            }
            catch (Exception Ex)
            {
                // Failures from the awaited HTTP calls arrive wrapped in AggregateException by
                // Wait; the full exception text is logged.
                SetLog(string.Format("HATA:: {0}", Ex), false);
            }
        }

        private static void Main2(string[] args)
        {
            // With fewer than two arguments nothing happens; unknown commands and wrong argument
            // counts below also exit silently.
            if (args.Length < 2)
                return;

            var url = args[0];
            var comm = args[1];
            switch (comm)
            {
                case "LabSonuc":
                    // Exactly five arguments are required: URL, command name, barcode, sub-service
                    // id and result.
                    if (args.Length == 5)
                    {
                        string barkodNo = args[2];
                        string hizmetAltId = args[3];
                        string sonuc = args[4];
                        LabSonuc(url, barkodNo, hizmetAltId, sonuc).Wait();
                    }
                    break;

                case "LabSonucForAnaHizmet":
                    if (args.Length == 5)
                    {
                        string barkodNo = args[2];
                        string hizmetId = args[3];
                        string sonuc = args[4];
                        LabSonucForAnaHizmet(url, barkodNo, hizmetId, sonuc).Wait();
                    }
                    break;

                case "UploadPdf":
                    // The result is optional, so four arguments send an empty result and a fifth
                    // argument supplies it.
                    if (args.Length >= 4)
                    {
                        string barkodNo = args[2];
                        string filePath = args[3];
                        string sonuc = args.Length > 4 ? args[4] : "";
                        UploadPdf(url, barkodNo, filePath, sonuc).Wait();
                    }
                    break;
                case "UploadPdfWithTc":
                    // Same pattern shifted by one: TC, service id and file path are required, and
                    // a sixth argument is the optional result.
                    if (args.Length >= 5)
                    {
                        string tc = args[2];
                        string hizmetAltId = args[3];
                        string filePath = args[4];
                        string sonuc = args.Length > 5 ? args[5] : "";
                        UploadPdfWithTc(url, tc, hizmetAltId, filePath, sonuc).Wait();
                    }
                    break;
                case "TarayiciAc":
                    if (args.Length == 3)
                    {
                        // A non-numeric id makes int.Parse throw a FormatException, which Main
                        // catches and logs.
                        TarayiciAc(int.Parse(args[2]));
                    }
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Posts the three values as a form-urlencoded body. A status other than 200, including
        /// other 2xx codes, only logs the response body; network errors propagate to Main.
        /// </summary>
        public static async Task LabSonuc(string url, string barkodNo, string hizmetAltId, string sonuc)
        {
            using (var httpClient = new HttpClient { BaseAddress = new Uri(url) })
            {
                var values = new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"BarkodNo", barkodNo},
                        {"HizmetAltId", hizmetAltId},
                        {"Sonuc", sonuc}
                    };
                // The leading slash resolves the path from the host root, replacing any path
                // already present in the base URL.
                var response = await httpClient.PostAsync("/api/LabSonuc", new FormUrlEncodedContent(values));
                SetLog(string.Format("StatusCode:: {0}", response.StatusCode), false);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    string Res = await response.Content.ReadAsStringAsync();
                    string erMesaj = "Barkod:" + barkodNo + " hizmetAltId:" + hizmetAltId + " Response:" + Res;
                    SetLog(erMesaj, false);
                }
            }
        }

        /// <summary>
        /// Same flow as LabSonuc, but it sends HizmetId to a separate endpoint.
        /// </summary>
        public static async Task LabSonucForAnaHizmet(string url, string barkodNo, string hizmetId, string sonuc)
        {
            using (var httpClient = new HttpClient { BaseAddress = new Uri(url) })
            {
                var values = new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"BarkodNo", barkodNo},
                        {"HizmetId", hizmetId},
                        {"Sonuc", sonuc}
                    };
                var response = await httpClient.PostAsync("/api/LabSonucForAnaHizmet", new FormUrlEncodedContent(values));
                SetLog(string.Format("StatusCode:: {0}", response.StatusCode), false);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    string Res = await response.Content.ReadAsStringAsync();
                    string erMesaj = "Barkod:" + barkodNo + " hizmetId:" + hizmetId + " Response:" + Res;
                    SetLog(erMesaj, false);
                }
            }
        }

        /// <summary>
        /// Streams the file as the multipart part "formFile" under its own file name, while the
        /// barcode and result travel in the query string. A missing file makes OpenRead throw, and
        /// Main logs it.
        /// </summary>
        public static async Task UploadPdf(string url, string barkodNo, string filePath, string sonuc)
        {
            using (var httpClient = new HttpClient { BaseAddress = new Uri(url) })
            using (var fileStream = File.OpenRead(filePath))
            using (var content = new MultipartFormDataContent
                    {
                        { new StreamContent(fileStream), "formFile", Path.GetFileName(filePath) }
                    })
            {
                // EscapeDataString keeps spaces, '&' or '=' in the values from breaking the query
                // string.
                var response = await httpClient.PostAsync("/api/UploadPdf?barkodNo=" + Uri.EscapeDataString(barkodNo) + "&sonuc=" + Uri.EscapeDataString(sonuc), content);
                SetLog(string.Format("StatusCode:: {0}", response.StatusCode), false);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    SetLog(string.Format("Barkod:{0} File:{1} Response:{2}", barkodNo, filePath, response), false);
                }
            }
        }
        /// <summary>
        /// Same upload as UploadPdf, keyed by TC and service instead of a barcode.
        /// </summary>
        public static async Task UploadPdfWithTc(string url, string tc, string hizmet, string filePath, string sonuc)
        {
            using (var httpClient = new HttpClient { BaseAddress = new Uri(url) })
            using (var fileStream = File.OpenRead(filePath))
            using (var content = new MultipartFormDataContent
                    {
                        { new StreamContent(fileStream), "formFile", Path.GetFileName(filePath) }
                    })
            {
                var response = await httpClient.PostAsync("/api/UploadPdfWithTc?tc=" + Uri.EscapeDataString(tc) + "&hizmet=" + Uri.EscapeDataString(hizmet) + "&sonuc=" + Uri.EscapeDataString(sonuc), content);
                SetLog(string.Format("StatusCode:: {0}", response.StatusCode), false);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    SetLog(string.Format("TC:{0} Hizmet:{1} File:{2} Response:{3}", tc, hizmet, filePath, response), false);
                }
            }
        }

        /// <summary>
        /// Prefixes each entry with a timestamp. Appends write the newline before the entry, so the
        /// file never ends with a trailing newline. The relative file name resolves against the
        /// current working directory, and write errors are ignored so logging cannot stop a
        /// command.
        /// </summary>
        private static void SetLog(string text, bool reset = false)
        {
            try
            {
                string formattedText = string.Format("{0:dd.MM.yyyy HH:mm:ss} - {1}", DateTime.Now, text);
                if (reset)
                    File.WriteAllText("Dravilor.Osgb.Client.log", formattedText);
                else
                    File.AppendAllText("Dravilor.Osgb.Client.log", Environment.NewLine + formattedText);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the file version of the running assembly, or a fixed placeholder if it cannot be
        /// read.
        /// </summary>
        public static string GetVersion()
        {
            try
            {
                return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            }
            catch (Exception)
            {
                return "X.X.X.X";
            }
        }

        public static void TarayiciAc(int Id)
        {
            try
            {
                var frmTarayici = new frmTarayici();
                // ShowDialog returns only after the form closes, which the scanner's completion
                // handler triggers, so myImages is complete when the check below runs.
                frmTarayici.ShowDialog();

                // A PDF is built only when at least one page arrived, and written to <Id>.pdf in
                // the working directory. Any exception, including from the dialog, is swallowed.
                if (frmTarayici.myImages != null && frmTarayici.myImages.Count > 0)
                {
                    // If CreatePdf returns null, WriteAllBytes throws and the catch below swallows
                    // it, so no file is written.
                    File.WriteAllBytes(Id + ".pdf", TarayiciProcess.CreatePdf(frmTarayici.myImages));
                }
                frmTarayici.Dispose();
            }
            catch (Exception)
            {
            }
        }

    }
}
