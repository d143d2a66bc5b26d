using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The host's part: the first scene holds LaunchScene, and the player loop runs until Home has opened.
Player.Reset("Launch");
new GameObject("LaunchScene").AddComponent<LaunchScene>();
bool open = Player.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 10);
Console.WriteLine(open ? "Home is open." : "Home did not open.");
return open ? 0 : 1;
