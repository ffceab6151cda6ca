/*
 * Base class for every test. The constructor resets the host and the singleton, sets Easy
 * difficulty, points PlayerPrefs at a new temp file and seeds Random with 7, so each test starts
 * from the same state. It also listens for logged errors, and Dispose undoes the listener and
 * deletes the file. The helpers build managers, clips, groups, actors and parameter effects the
 * way a scene would. Parallel runs are switched off for the assembly because the engine, the
 * singleton and the log are static and shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AudioManagement;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine in edit mode, with its own PlayerPrefs file and a fixed seed;
/// errors logged while it runs are collected.
/// </summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// Collects the messages of errors and exceptions, so tests can assert on how many were logged.
    /// </summary>
    protected readonly List<string> errors = new List<string>();
    /// <summary>
    /// GetTempFileName creates the file, which gives each test instance its own prefs storage.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();

    protected EngineTest()
    {
        Host.Reset();
        // Cleared so a manager from an earlier test is not taken as the singleton.
        AudioManager.Instance = null;
        GlobalVars.difficulty = GlobalVars.Difficulty.Easy;
        PlayerPrefs.PrefsPath = prefs;
        // A fixed seed makes random clip, pitch and person choices repeat on each run.
        UnityEngine.Random.InitState(7);
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception) errors.Add(condition);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        File.Delete(prefs);
    }

    /// <summary>Plays a scene "Test" built by build, as the engine loads one.</summary>
    protected static void Play(Action build)
    {
        Host.RegisterScene("Test", build);
        Host.Play("Test");
    }

    protected static AudioManager Manager(params string[] buses)
    {
        var m = new GameObject("AudioManager").AddComponent<AudioManager>();
        // Each manager gets a fresh, empty parameters asset that tests can fill in.
        m.aParams = ScriptableObject.CreateInstance<AudioParameters>();
        foreach (var b in buses) m.AddBus(b);
        return m;
    }

    protected static AudioClip Clip(string name, float seconds)
    {
        // Mono at 1000 samples per second, so the sample count is seconds × 1000 (0.1 s gives
        // 100), and the cast truncates any fraction.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    /// <summary>What an editor does to map a parameter onto a group's property: keys are (time, value), in order.</summary>
    protected static ParameterEffect Effect(AudioObject target, AudioParameters p, AudioParameterType type, string parameter, string property, params (float time, float value)[] keys)
    {
        var e = target.gameObject.AddComponent<ParameterEffect>();
        e.aParams = p;
        e.parameter = type;
        e.parameterName = parameter;
        e.SetProperty(property);
        e.objectType = AudioObjectType.Group;
        e.SetEnumInts();
        e.GetParameter();
        e.SetInitialCurve();
        // ChangeKeyframeValue takes the value before the time, the reverse of the tuple's order.
        for (int i = 0; i < keys.Length; i++) e.ChangeKeyframeValue(i, keys[i].value, keys[i].time);
        return e;
    }

    protected static AudioGroup Group(AudioManager m, string name, string bus, params AudioClip[] clips)
    {
        var g = new GameObject(name);
        g.transform.parent = m.transform;
        // The AudioSource is added before the AudioGroup that uses it.
        g.AddComponent<AudioSource>();
        var group = g.AddComponent<AudioGroup>();
        group.Bus = bus;
        // Replaced with a new empty list so the group holds only the clips passed here.
        group.sounds = new List<AudioGroup.Clip>();
        foreach (var c in clips) group.AddSound(c);
        // Registered in the manager's list so the scene's manager can find the group by name.
        m.audioGroups.Add(group);
        return group;
    }

    protected static ActorGroup Actor(AudioManager m, string name, string bus)
    {
        var g = new GameObject(name);
        g.transform.parent = m.transform;
        g.AddComponent<AudioSource>();
        var actor = g.AddComponent<ActorGroup>();
        actor.Bus = bus;
        // Actors are registered in their own list, separate from the audio groups.
        m.actors.Add(actor);
        return actor;
    }
}
