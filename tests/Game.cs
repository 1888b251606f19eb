using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's scene launched in this process, with a fresh save folder.
/// </summary>
static class Game
{
    public static StringWriter Launch(int seed = 1)
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Scene.Launch(seed);
        return output;
    }
}
