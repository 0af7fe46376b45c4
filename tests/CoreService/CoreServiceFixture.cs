using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace Tests.CoreService;

/// <summary>
/// Starts the stand-in core service (stubs/CoreService, built before the tests) on a free loopback port
/// and reads its tokens and password from its appsettings.json; Url is where it listens.
/// </summary>
public sealed class CoreServiceFixture : IDisposable
{
    private readonly Process _process;

    public string Url { get; }
    public string Password { get; }

    /// <summary>Token → permission name → node ids (0 is the general node).</summary>
    public Dictionary<string, Dictionary<string, int[]>> Tokens { get; }

    public CoreServiceFixture()
    {
        // The tests run from tests/bin/<Configuration>/<framework>/; the stand-in builds to the same pair.
        var output = new DirectoryInfo(AppContext.BaseDirectory);
        string stub = Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "stubs", "CoreService", "bin", output.Parent.Name, output.Name);
        JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(stub, "appsettings.json")));
        Password = (string)settings["Password"];
        Tokens = settings["Tokens"].ToObject<Dictionary<string, Dictionary<string, int[]>>>();

        _process = Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(stub, "CoreService.dll"), "--urls", "http://127.0.0.1:0"])
            { RedirectStandardOutput = true });
        var listening = new TaskCompletionSource<string>();
        _process.OutputDataReceived += (_, line) =>
        {
            if (line.Data == null)
                listening.TrySetException(new InvalidOperationException("The stand-in core service stopped"));
            else if (line.Data.Contains("Now listening on: "))
                listening.TrySetResult(line.Data.Split("Now listening on: ")[1].Trim());
        };
        _process.BeginOutputReadLine();
        Url = listening.Task.WaitAsync(TimeSpan.FromMinutes(1)).GetAwaiter().GetResult();
    }

    /// <summary>A configured token whose grant of permission holds every node id of has and none of lacks.</summary>
    public string Token(string permission, int[] has, params int[] lacks) =>
        Tokens.First(token => token.Value.TryGetValue(permission, out int[] nodeIds) && has.All(nodeIds.Contains) && !lacks.Any(nodeIds.Contains)).Key;

    /// <summary>A loopback URL where nothing listens.</summary>
    public static string UnusedUrl()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}";
    }

    public void Dispose()
    {
        _process.Kill(entireProcessTree: true);
        _process.WaitForExit();
        _process.Dispose();
    }
}
