using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Drives the host (examples/Play) as a player does: starts it in a fresh process on its own data
/// folder, types the commands, and keeps what it printed after each one.
/// </summary>
public sealed class Session
{
    public readonly string DataDir;
    public readonly List<(string command, string output)> Steps = new List<(string, string)>();
    /// <summary>Runs the host as a development build (Debug.isDebugBuild).</summary>
    public bool DebugBuild;
    /// <summary>The host's http_proxy: where the game's stage server address goes (a StageApiServer's Url).</summary>
    public string Proxy;

    public Session(string dataDir = null)
    {
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
    }

    /// <summary>Runs the host from its first scene with these commands; returns everything it printed.</summary>
    public string Run(params string[] commands) => RunFrom("Title", commands);

    public string RunFrom(string scene, params string[] commands)
    {
        var psi = new ProcessStartInfo("dotnet", $"Play.dll {scene}")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        psi.Environment["GAME_DATA_DIR"] = DataDir;
        psi.Environment["GAME_DEBUG_BUILD"] = DebugBuild ? "1" : null;
        psi.Environment["http_proxy"] = Proxy;
        using var p = Process.Start(psi);
        var stderr = p.StandardError.ReadToEndAsync();
        foreach (var c in commands) p.StandardInput.WriteLine(c);
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        if (!p.WaitForExit(300_000)) { p.Kill(true); throw new TimeoutException(output); }
        Steps.Clear();
        string command = "";
        var block = new List<string>();
        foreach (var line in output.Split('\n'))
        {
            if (line.StartsWith("> ")) { Steps.Add((command, string.Join("\n", block))); command = line.Substring(2); block.Clear(); }
            else block.Add(line);
        }
        Steps.Add((command, string.Join("\n", block)));
        if (stderr.Result.Length > 0) output += "\nstderr: " + stderr.Result;
        return output;
    }

    /// <summary>What the host printed after the n-th command that starts with this text (first by default).</summary>
    public string After(string command, int nth = 0) => Steps.Where(s => s.command.StartsWith(command)).Skip(nth).First().output;

    /// <summary>Starts from these PlayerPrefs (the stand-in's file: a JSON object of keys).</summary>
    public Session WithPrefs(string json)
    {
        File.WriteAllText(Path.Combine(DataDir, "PlayerPrefs.json"), json);
        return this;
    }

    /// <summary>The PlayerPrefs file the game saved.</summary>
    public string Prefs => File.Exists(Path.Combine(DataDir, "PlayerPrefs.json")) ? File.ReadAllText(Path.Combine(DataDir, "PlayerPrefs.json")) : "";
}
