using System;
using System.IO;
using BepInEx;
using BingBongCommunication;
using HarmonyLib;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the plug-in into a new scene through the start (example/), with its own
/// settings folder, and drives it with the start's commands. The engine stand-in is static and
/// Harmony's patches are process-wide, so the previous load's patches are taken off first.
/// </summary>
public abstract class PluginTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly string configFolder = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter Log = new();

    protected string ConfigFile => Path.Combine(configFolder, Plugin.Id + ".cfg");
    protected static Item Held => Character.localCharacter.data.currentItem;

    protected void Load(string settings = null)
    {
        Engine.Reset();
        new Harmony(Plugin.Id).UnpatchAll(Plugin.Id);
        Paths.ConfigPath = configFolder;
        if (settings != null) File.WriteAllText(ConfigFile, settings);
        Console.SetOut(Log);
        Host.Start();
    }

    protected static void Do(params string[] commands) => Array.ForEach(commands, Host.Do);

    protected static void Wait(float seconds) => Host.Do($"wait {seconds}");

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(configFolder, true);
    }
}
