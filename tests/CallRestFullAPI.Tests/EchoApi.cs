/*
 * Gives the test classes a shared echo server and a way to run either program end to end. The
 * constructor picks a loopback port, starts the built EchoApi.dll with dotnet on it, and waits
 * until a TCP connection succeeds; Dispose kills that process. Run starts a program's built exe
 * under mono in a new temp folder and waits up to a minute. It returns the trimmed standard output
 * and that folder as a Run record, whose members parse the echoed JSON and read the log files the
 * program wrote there.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

namespace CallRestFullAPI.Tests
{
    // Starts the stand-in REST API (stubs/EchoApi) on a free loopback port, and runs the built
    // CallRestFullAPI.exe programs under mono against it, each in a new working folder.
    public sealed class EchoApi : IDisposable
    {
        static readonly string Root = FindRoot();
        /// <summary>
        /// This is the name of the folder above the test binaries folder, such as Debug for
        /// bin/Debug/net10.0/, so the stub and the programs are looked up under the same
        /// configuration.
        /// </summary>
        static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
        readonly Process server;

        public int Port { get; } = FreePort();
        public string Url => $"http://127.0.0.1:{Port}";

        public EchoApi()
        {
            var dll = Path.Combine(Root, "stubs", "EchoApi", "bin", Configuration, "net10.0", "EchoApi.dll");
            server = Start("dotnet", Root, dll, Port.ToString());
            // Polls up to about 100 times, 100 ms apart; after that the filter no longer matches
            // and the SocketException escapes the constructor.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", Port);
                    return;
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick an unused port, which is read back and then released for the
            // caller to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Runs 001_CallRestFullAPI or 002_CallRestFullAPI with the arguments, as a user would.
        public static Run Run(string program, params string[] args)
        {
            var exe = Path.Combine(Root, program, "bin", Configuration, "net48", "CallRestFullAPI.exe");
            var folder = Directory.CreateTempSubdirectory("callrest").FullName;
            using var process = Start("mono", folder, new[] { exe }.Concat(args).ToArray());
            // Output is read asynchronously before waiting, so a full stdout pipe cannot stall the
            // child while WaitForExit blocks.
            var output = process.StandardOutput.ReadToEndAsync();
            Assert.True(process.WaitForExit(60000), "the program did not end");
            return new Run(output.Result.TrimEnd(), folder);
        }

        static Process Start(string file, string folder, params string[] args)
        {
            var info = new ProcessStartInfo(file, args) { WorkingDirectory = folder, RedirectStandardOutput = true };
            return Process.Start(info)!;
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries until a folder holding stubs is found, which is
            // taken as the repository root.
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent!;
            }
            return dir.FullName;
        }

        public void Dispose()
        {
            server.Kill();
            server.Dispose();
        }
    }

    public record Run(string Output, string Folder)
    {
        public string Log(string name) => File.ReadAllText(Path.Combine(Folder, name));

        // The stand-in's echo of the request, read from the printed output from its first '{'.
        public JsonElement Echo => JsonDocument.Parse(Output.Substring(Output.IndexOf('{'))).RootElement;

        public string? SentHeader(string name) =>
            Echo.GetProperty("headers").TryGetProperty(name, out var value) ? value.GetString() : null;
    }
}
