// The scenes that the code loads, built in a few lines each (scenes are not written): each scene's
// root scripts, a main camera and an event system.
using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public static class Scenes
{
    /// <summary>The project's Assets folder, found above the working folder or the program.</summary>
    public static string FindAssets()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets")) && Directory.Exists(Path.Combine(d.FullName, "host")))
                    return Path.Combine(d.FullName, "Assets");
            }
        }
        throw new DirectoryNotFoundException("No Assets folder above " + Directory.GetCurrentDirectory());
    }

    /// <summary>Sets the paths, registers the scene builder and loads the first scene.</summary>
    public static void Start(string assets, string persistent, string firstScene)
    {
        StandIn.Player.Init(assets, persistent);
        // NetTime's web clock can't be reached from here: a loopback stand-in answers for it.
        int timePort = TimeServer.Start();
        Network.HostMap["www.hko.gov.hk"] = "127.0.0.1:" + timePort;
        StandIn.Player.SceneBuilder = Build;
        if (firstScene != null) StandIn.Player.LoadScene(firstScene);
    }

    /// <summary>A main camera (tagged for Camera.main) and an event system.</summary>
    /// <summary>A scene's view that no bundle holds, from Assets/Scenes/NAME.prefab.</summary>
    public static void View(string name)
    {
        string file = Path.Combine(Application.dataPath, "Scenes", name + ".prefab");
        Object.Instantiate(PrefabLoader.Load(File.ReadAllText(file), name, Resources.Load)).name = name;
    }

    public static void Cameras()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    public static void Build(string name)
    {
        switch (name)
        {
            case "CheckUpdate":
                new GameObject("CheckAssets").AddComponent<CheckAssets>();
                // The StrangeIoC start: its context runs StartCommand once, and it keeps itself and
                // the panel stack's Canvas, with the Battle panel on it, for the scenes after.
                new GameObject("Canvas", typeof(Canvas));
                new GameObject("SweetContextView").AddComponent<SweetContextView>();
                break;
            case "StartScene":
                // The title view (its StartScene script, roles, prompt, fade and start button).
                View("StartScene");
                Cameras();
                break;
            case "Battle":
                new GameObject("SceneUp").AddComponent<SceneUp>();
                // The tip banner (TipUI keeps itself for the scenes after).
                View("TipUI");
                Cameras();
                break;
            case "Tests": TestsScene.Build(); break;
            default:
                Debug.LogError("The host has no scene named " + name);
                break;
        }
    }
}
