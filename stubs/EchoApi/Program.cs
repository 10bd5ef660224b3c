// Stand-in for the outside REST API that both CallRestFullAPI programs call. It is not that
// server: it answers every method and path with JSON that echoes the request (method, path,
// headers, body). A path /status/NNN answers with status NNN and the same echo.
// Usage: dotnet run --project stubs/EchoApi -- <port>   (listens on http://127.0.0.1:<port>/)
using System.Net;
using System.Text;
using System.Text.Json;

var port = args.Length > 0 ? args[0] : "8080";
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"EchoApi listening on http://127.0.0.1:{port}/");

while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    string body;
    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
    {
        body = reader.ReadToEnd();
    }
    var headers = request.Headers.AllKeys.ToDictionary(name => name!, name => request.Headers[name]);
    var path = request.Url!.AbsolutePath;
    var echo = JsonSerializer.SerializeToUtf8Bytes(new { method = request.HttpMethod, path, headers, body });

    var response = context.Response;
    if (path.StartsWith("/status/") && int.TryParse(path.Substring("/status/".Length), out var status))
    {
        response.StatusCode = status;
    }
    response.ContentType = "application/json";
    response.OutputStream.Write(echo);
    response.Close();
}
