/*
 * Each test runs the client program with one command against a one-shot HttpListener on loopback.
 * The listener records the request path and body and answers with a chosen status and text. The
 * test then checks what was sent and what the client wrote to its log file. Send must finish
 * before path, body or Log are read, because the listener's continuation fills those fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>The client's commands against a listener on loopback that keeps what arrives.</summary>
    public class CommandTests : Job
    {
        string path, body;

        /// <summary>
        /// The log is read from the working directory, which Job makes fresh for each test, so only
        /// this run's entries are in it.
        /// </summary>
        string Log => File.ReadAllText("Dravilor.Osgb.Client.log");

        /// <summary>Runs the command against the listener, which answers status and answer; false when nothing arrived.</summary>
        bool Send(HttpStatusCode status, string answer, string command)
        {
            // Binding to port 0 lets the operating system choose a free port. The TcpListener is
            // stopped at once so that the HttpListener can take the same port for its URL.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // Only the first request is served. The path and body are stored before the
                // response is closed, so they are set by the time the wait below succeeds.
                var served = listener.GetContextAsync().ContinueWith(task =>
                {
                    var context = task.Result;
                    path = context.Request.RawUrl;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    context.Response.StatusCode = (int)status;
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
                // The URL goes first, then the command split on single spaces. A doubled space
                // therefore yields an empty argument.
                Run(typeof(Dravilor.Osgb.Client.Net.Program), new[] { url }.Concat(command.Split(' ')).ToArray());
                // Run returns once the program's entry point does. The one-second wait only tells
                // whether a request reached the listener, and it gives false when the client sent
                // nothing.
                return served.Wait(1000);
            }
        }

        [Theory]
        [InlineData("LabSonuc B1 11 Pozitif", "/api/LabSonuc", "BarkodNo=B1&HizmetAltId=11&Sonuc=Pozitif")]
        [InlineData("LabSonucForAnaHizmet B1 22 Negatif", "/api/LabSonucForAnaHizmet", "BarkodNo=B1&HizmetId=22&Sonuc=Negatif")]
        [InlineData("UploadPdf B1 rapor.pdf Normal", "/api/UploadPdf?barkodNo=B1&sonuc=Normal", "%PDF-rapor")]
        [InlineData("UploadPdfWithTc 123 44 rapor.pdf Normal", "/api/UploadPdfWithTc?tc=123&hizmet=44&sonuc=Normal", "%PDF-rapor")]
        public void CommandPostsItsValues(string command, string expectedPath, string expectedBody)
        {
            File.WriteAllText("rapor.pdf", "%PDF-rapor");

            Assert.True(Send(HttpStatusCode.OK, "", command));

            Assert.Equal(expectedPath, path);
            // Uploads are multipart, so their body holds the file part. Lab results carry their
            // values in the body.
            if (command.StartsWith("Upload"))
                Assert.Contains("name=formFile; filename=rapor.pdf", body);
            Assert.Contains(expectedBody, body);
            Assert.Contains("StatusCode:: OK", Log);
        }

        [Fact]
        public void AnAnswerOtherThanOkLogsTheResponseBody()
        {
            // The doubled space gives an empty barcode, which is why the expected log line has
            // nothing after "Barkod:".
            Assert.True(Send(HttpStatusCode.BadRequest, "Missing: BarkodNo", "LabSonuc  11 Pozitif"));

            Assert.Contains("StatusCode:: BadRequest", Log);
            Assert.Contains("Barkod: hizmetAltId:11 Response:Missing: BarkodNo", Log);
        }

        [Fact]
        public void ACommandWithTheWrongArgumentCountSendsNothing()
        {
            // This is one value short of the three that the passing LabSonuc case gives, so no
            // request arrives and no status is logged.
            Assert.False(Send(HttpStatusCode.OK, "", "LabSonuc B1 11"));

            Assert.DoesNotContain("StatusCode", Log);
        }

        [Fact]
        public void UploadOfAMissingFileLogsTheErrorAndSendsNothing()
        {
            // The file is never written, and the result value is also left off.
            Assert.False(Send(HttpStatusCode.OK, "", "UploadPdf B1 missing.pdf"));

            Assert.Contains("HATA::", Log);
        }
    }
}
