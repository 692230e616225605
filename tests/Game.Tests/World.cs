using System;
using System.IO;

/// <summary>
/// Starts the engine stand-in on the project's own Assets with a fresh persistent folder, with the
/// host's scene builder, as the host does.
/// </summary>
public static class World
{
    public static string Persistent { get; private set; }

    public static void Start(string scene = null, string persistent = null)
    {
        Persistent = persistent ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Scenes.Start(Scenes.FindAssets(), Persistent, scene);
    }

    /// <summary>Runs frames of 1/60 s.</summary>
    public static void Step(int frames = 1) { StandIn.Player.Step(frames); }

    public static bool StepUntil(Func<bool> condition, int maxFrames = 3000) { return StandIn.Player.StepUntil(condition, maxFrames); }
}
