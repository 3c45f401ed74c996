using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine with the example's scenes registered, the log captured,
/// save files in a temporary folder and no webcam; commands run as the example runs them.
/// </summary>
public abstract class SceneTest : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "jam2026-tests-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("WEBCAM_IMAGE", null);
        Host.Reset();
        Scenes.Register();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Host.Reset();
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("WEBCAM_IMAGE", null);
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    protected string Log => log.ToString();
    protected void ClearLog() => log.GetStringBuilder().Clear();
    protected int Count(string text) => Regex.Matches(Log, Regex.Escape(text)).Count;

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines) Commands.Run(line);
    }

    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>Reads a private field through the class chain.</summary>
    protected static T Field<T>(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(name);
    }
}
