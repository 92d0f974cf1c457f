/*
 * Starts StageApi as a child dotnet process on a loopback port chosen when the object is built,
 * with its storage folder passed through STAGE_API_DATA, and blocks until the process reports that
 * it is listening. Callers pass Url to a Session as its proxy and read the saved data through
 * Stages; Dispose kills the process tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>The stage server stand-in (stubs/StageApi) on a free port of 127.0.0.1, storing into its own temp folder.</summary>
public sealed class StageApiServer : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initialisers run before the constructor body, so Url and its port already exist when
    /// the process starts.
    /// </summary>
    public readonly string Url = "http://127.0.0.1:" + FreePort();
    readonly Process process;

    public StageApiServer()
    {
        var psi = new ProcessStartInfo("dotnet", $"StageApi.dll --urls {Url}") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true, UseShellExecute = false };
        psi.Environment["STAGE_API_DATA"] = DataDir;
        process = Process.Start(psi);
        var ready = new ManualResetEventSlim();
        // The handler is attached before BeginOutputReadLine so that no early line is missed.
        process.OutputDataReceived += (_, e) => { if (e.Data?.Contains("Now listening") == true) ready.Set(); };
        process.BeginOutputReadLine();
        if (!ready.Wait(60_000)) throw new TimeoutException("StageApi did not start");
    }

    /// <summary>A port nothing listens on.</summary>
    public static int FreePort()
    {
        // Port 0 lets the system pick an unused port, which is read back from the bound endpoint.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>What the server stored.</summary>
    public string Stages => File.ReadAllText(Path.Combine(DataDir, "stages.json"));

    /// <summary>
    /// Kill(true) ends the whole process tree, not just the dotnet launcher.
    /// </summary>
    public void Dispose() { process.Kill(true); process.Dispose(); }
}
