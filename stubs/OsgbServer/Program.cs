// Stand-in for the clinic's web server, which can't be had here: only the four endpoints that
// Dravilor.Osgb.Client posts to. Each prints one line with what it got; an upload is saved
// under uploads/ in the working directory with its file name. A missing value gets 400.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

app.MapPost("/api/LabSonuc", (HttpRequest request) => Keep(request, false, "BarkodNo", "HizmetAltId", "Sonuc"));
app.MapPost("/api/LabSonucForAnaHizmet", (HttpRequest request) => Keep(request, false, "BarkodNo", "HizmetId", "Sonuc"));
app.MapPost("/api/UploadPdf", (HttpRequest request) => Keep(request, true, "barkodNo"));
app.MapPost("/api/UploadPdfWithTc", (HttpRequest request) => Keep(request, true, "tc", "hizmet"));

app.Run();

// A lab result's values come as form fields; an upload's in the query, with the file in the
// multipart field formFile and an optional sonuc.
static async Task<IResult> Keep(HttpRequest request, bool upload, params string[] required)
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
    string Value(string name) => (upload ? request.Query[name] : form[name]).ToString();
    var file = form.Files["formFile"];
    var missing = required.Where(name => Value(name) == "").ToList();
    if (upload && file == null)
        missing.Add("formFile");
    if (missing.Count > 0)
        return Results.Text("Missing: " + string.Join(", ", missing), statusCode: 400);

    var names = upload ? required.Append("sonuc") : required;
    Console.WriteLine(request.Path + " " + string.Join(" ", names.Select(name => name + "=" + Value(name)))
        + (file == null ? "" : " formFile=" + file.FileName));
    if (file != null)
    {
        Directory.CreateDirectory("uploads");
        using var stream = File.Create(Path.Combine("uploads", Path.GetFileName(file.FileName)));
        await file.CopyToAsync(stream);
    }
    return Results.Ok();
}
