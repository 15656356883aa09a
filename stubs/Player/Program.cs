// The host's part of the engine, as the Unity player does it, and no more: a GameObject holding the
// client's Client.Main component (found by its type name in the SnakeClient assembly, as the engine
// finds a scene's scripts), then the engine stand-in's frame loop at Application.targetFrameRate
// until Application.Quit (Ctrl+C asks for it, as closing the player's window does), with the log
// printed. Data: $UNITY_DATA_PATH (see stubs/UnityEngine).
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        var main = Type.GetType("Client.Main, SnakeClient", true);
        new GameObject("Main").AddComponent(main);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
        EngineLoop.Run();
    }
}
