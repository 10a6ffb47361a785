using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game run from the start, as a player plays it: typed commands, and keys held to drive round the track.
public class Play
{
    public readonly Game Game;
    public readonly StringWriter Log = new StringWriter();

    public Play(string scene = "RaceScene", int seed = 1)
    {
        Console.SetOut(Log);
        Game = new Game(scene, seed);
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();
    public static GameObject Named(string name) => Array.Find(UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None), t => t.name == name)?.gameObject;
    public Player Kart => Find<StartManager>().playerScript;
    public Player Bot(int i) => Find<StartManager>().botScripts[i];

    public void Run(params string[] commands)
    {
        foreach (string c in commands) Game.Run(c);
    }

    public void StartRace() => Run("press Return", "wait 3");

    // Holds Up and steers with Left and Right toward the track a little ahead, until the condition holds.
    public bool Drive(float seconds, Func<bool> until = null)
    {
        for (int frame = 0; frame < seconds * 60f; frame++)
        {
            if (until != null && until()) break;
            Transform kart = Kart.transform;
            float angle = Mathf.Atan2(kart.position.z - Scenes.Centre.z, Scenes.Centre.x - kart.position.x) * Mathf.Rad2Deg;
            float side = Vector3.Cross(kart.forward, Scenes.OnTrack(angle + 20f) - kart.position).y;
            Input.SetKey(KeyCode.UpArrow, true);
            Input.SetKey(KeyCode.RightArrow, side > 2f);
            Input.SetKey(KeyCode.LeftArrow, side < -2f);
            PlayerLoop.Frame();
        }
        foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.LeftArrow }) Input.SetKey(key, false);
        return until == null || until();
    }
}
