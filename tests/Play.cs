using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The built player in its own process, with its own save folder, played one command at a time.
/// </summary>
sealed class Play : IDisposable
{
    public readonly string saves;
    public readonly List<string> output = new List<string>();
    readonly Process process;

    public Play(string saves = null, string language = "C", int seed = 1)
    {
        this.saves = saves ?? Directory.CreateTempSubdirectory().FullName;
        ProcessStartInfo start = new ProcessStartInfo("dotnet", $"Player.dll --seed {seed}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        start.Environment["XDG_DATA_HOME"] = this.saves;
        start.Environment["LANG"] = language;
        process = Process.Start(start);
        Read();
    }

    /// <summary>
    /// What the player printed for the command, its status line last.
    /// </summary>
    public List<string> Send(string command)
    {
        process.StandardInput.WriteLine(command);
        return Read();
    }

    List<string> Read()
    {
        List<string> lines = new List<string>();
        string line;
        do
        {
            line = process.StandardOutput.ReadLine();
            Assert.NotNull(line);
            lines.Add(line);
        }
        while (!line.StartsWith("level "));
        output.AddRange(lines);
        return lines;
    }

    public string Status { get { return output.Last(); } }
    public int Balls { get { return int.Parse(Regex.Match(Status, @"balls (\d+)").Groups[1].Value); } }
    public int Progress { get { return int.Parse(Regex.Match(Status, @"progress (\d+)%").Groups[1].Value); } }
    public string Ball { get { return Regex.Match(Status, @"ball (#\w+)").Groups[1].Value; } }

    /// <summary>
    /// The unlocked blocks facing the camera: x, y and colour.
    /// </summary>
    public List<string[]> Look()
    {
        return Send("look").Where(l => l.StartsWith("block ")).Select(l => l.Split(' ').Skip(1).ToArray()).ToList();
    }

    /// <summary>
    /// Shoots at a block of the ball's colour, or of another, and lets the shot land.
    /// </summary>
    public void Shoot(bool sameColor)
    {
        string ball = Ball;
        string[] block = Look().First(b => (b[2] == ball) == sameColor);
        Send($"tap {block[0]} {block[1]}");
        Send("wait 1");
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.StandardInput.WriteLine("quit");
        }
        process.WaitForExit();
    }
}
