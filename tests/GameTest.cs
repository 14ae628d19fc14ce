using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static instances, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh scene, built and driven as the start does, with PlayerPrefs in a temporary file.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    protected Session Session;
    readonly TextWriter console = Console.Out;
    readonly string prefs = Path.GetTempFileName();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        Console.SetOut(Output);
        Screen.SetResolution(1080, 1920, true);
        Session = new Session(Output);
    }

    /// <summary>
    /// Runs the commands as the start reads them and returns what they printed.
    /// </summary>
    protected string Run(params string[] commands)
    {
        Output.GetStringBuilder().Clear();
        foreach (var command in commands) Session.Execute(command);
        return Output.ToString();
    }

    public void Dispose()
    {
        StandIn.UnloadScene();
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
        File.Delete(prefs);
    }
}
