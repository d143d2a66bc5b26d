using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Does the host's part for a test: a fresh player, a fresh storage folder, the log, and scene layouts.
static class Host
{
    public static List<string> Logs = new List<string>();

    public static void Start(string scene = "Launch")
    {
        string dir = Path.Combine(Path.GetTempPath(), "unity-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        foreach (string name in new[] { "UNITY_INTERNET_REACHABILITY", "UNITY_PERMISSION", "UNITY_WEBCAM_IMAGE", "UNITY_WWW_HOST", "UNITY_PLATFORM_CODE" })
        {
            Environment.SetEnvironmentVariable(name, null);
        }
        Player.Reset(scene);
        Logs = new List<string>();
        Application.logMessageReceived += (message, stack, type) => Logs.Add(message);
    }

    // The object at a path under root, made (active) where missing.
    public static GameObject Node(GameObject root, string path)
    {
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform child = t.Find(part);
            if (child == null)
            {
                child = new GameObject(part).transform;
                child.SetParent(t, false);
            }
            t = child;
        }
        return t.gameObject;
    }

    public static T Add<T>(GameObject root, string path) where T : Component
    {
        return Node(root, path).AddComponent<T>();
    }

    public static void Tap(GameObject root, string path)
    {
        Assert.True(Player.Click(root.transform.Find(path).gameObject), "tap refused: " + path);
    }

    // Lays out a scene's objects whenever that scene loads.
    public static void OnScene(string name, Action layout)
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == name) layout();
        };
    }
}
