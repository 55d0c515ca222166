/*
 * Gives every test a freshly started game and a small set of commands to drive and read it. Start
 * empties the engine's scene, timers and services, sets each writable static field of the game's
 * assembly back to its default, picks the platform, sends console output to a buffer and runs
 * Program.Start. Because all tests share this static state, the assembly runs them one at a time.
 * Do hands each command string to Program.Run in order, and the readers find objects by path
 * through Scene.Find.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene afresh, as a new run of the game would, and drives it with the
// example's own commands.
public abstract class GameTest
{
    readonly StringWriter output = new StringWriter();

    protected GameTest() => Start(RuntimePlatform.LinuxPlayer);

    protected void Start(RuntimePlatform platform)
    {
        EngineLoop.Reset();
        // Singletons and cached values left by an earlier test go back to null or a zeroed struct;
        // consts and readonly fields are skipped.
        foreach (FieldInfo field in typeof(GameManager).Assembly.GetTypes().SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            if (!field.IsLiteral && !field.IsInitOnly)
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        Application.platform = platform;
        // The buffer is cleared before Program.Start, so Printed holds only the latest start's
        // output, even when a test calls Start a second time.
        output.GetStringBuilder().Clear();
        Console.SetOut(output);
        Program.Start();
    }

    protected string Printed => output.ToString();

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Program.Run(command);
    }

    protected static T Get<T>(string path) => Scene.Find(path).GetComponent<T>();
    protected static string Text(string path) => Get<Text>(path).text;
    protected static bool On(string path) => Scene.Find(path).activeSelf;
    protected static GameStateID State => GameEvent.CurrentGameState;
    /// <summary>
    /// The camera counts as shaken when its x or y is away from zero, so a camera at rest at (0, 0)
    /// reads false.
    /// </summary>
    protected static bool Shaken => Get<Transform>("Main Camera").position.x != 0 || Get<Transform>("Main Camera").position.y != 0;

    // A Basic round with all four forms spawned (the first spawn can come a spawnTime late).
    protected static void Round() => Do("click UnityAdsManager.PlayAdOrPlayMode basic_mode", "tap", "wait 6.5");

    protected static void Login(string name, string password = "secret") =>
        Do("click UIStateController.OpenLoginPanel", "type UserName " + name, "type Password " + password, "click GameManager.CallLogin");

    protected static void Register(string name) =>
        Do("click UIStateController.OpenLoginPanel", "type UserName " + name, "type Password secret", "click GameManager.CallRegister");

    // Another player, set up on the server with a high score.
    protected static void OtherPlayer(string name, int score)
    {
        // These calls go straight to PlayFabClientAPI with callbacks that do nothing, so the
        // player is set up without using the game's login panel.
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = name, Password = "secret" }, result => { }, error => { });
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest { Username = name, Password = "secret" }, result => { }, error => { });
        var update = new UpdatePlayerStatisticsRequest { Statistics = new() { new StatisticUpdate { StatisticName = "HScore", Value = score } } };
        PlayFabClientAPI.UpdatePlayerStatistics(update, result => { }, error => { });
    }
}
