/*
 * Checks scene flow in simulated time: the timed jumps from the launch and logo scenes to Home,
 * the loading scene's elapsed-time text and hand-off to its target, and the lock screen that
 * disables input for a set time.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneTests
{
    static string Active { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>
    /// Checks a window of 0.2 seconds on each side of the given time. For Launch with 5, the scene
    /// is still Launch at 4.8 seconds and Home by 5.2.
    /// </summary>
    static void OpensHomeAfter<T>(string scene, float seconds) where T : MonoBehaviour
    {
        Host.Start(scene);
        new GameObject(scene).AddComponent<T>();
        Player.Run(seconds - 0.2f);
        Assert.Equal(scene, Active);
        Player.Run(0.4f);
        Assert.Equal("Home", Active);
    }

    [Fact]
    public void LaunchAndLogoOpenHome()
    {
        OpensHomeAfter<LaunchScene>("Launch", 5);
        OpensHomeAfter<LogoScene>("Logo", 1);
    }

    [Fact]
    public void LoadingSceneShowsElapsedTimeThenOpensTheTarget()
    {
        Host.Start("Home");
        Text tips = null;
        // The layout is built when Loading loads. It stays inactive until loadingTips is set, so
        // the component already has its text when it is enabled.
        Host.OnScene("Loading", () =>
        {
            GameObject go = new GameObject("Loading");
            go.SetActive(false);
            tips = new GameObject("Tips").AddComponent<Text>();
            // A bare "{0}" format leaves only the elapsed number, which the test parses below.
            tips.text = "{0}";
            go.AddComponent<Loading>().loadingTips = tips;
            go.SetActive(true);
        });
        UIManager.OpenPhotoDecorationScene();
        Assert.True(Player.RunUntil(() => Active == "Loading", 1));
        Assert.Equal("PhotoDecoration", Loading.nextScene);

        Player.Run(3);
        // After 3 seconds the shown time must lie within 0.1 of 3, and the scene has not yet moved
        // on.
        Assert.InRange(float.Parse(tips.text, CultureInfo.CurrentCulture), 2.9f, 3.1f);
        Assert.Equal("Loading", Active);

        Assert.True(Player.RunUntil(() => Active == "PhotoDecoration", 2.5f));
        Assert.Null(GameObject.Find("Loading"));
        // Once the target opens, the Loading object is gone and nextScene is reset to empty.
        Assert.Equal(string.Empty, Loading.nextScene);
        Player.Step();
        Assert.True(GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled);
    }

    [Fact]
    public void LockScreenBlocksTapsForItsTime()
    {
        Host.Start("Home");
        Button button = new GameObject("Button").AddComponent<Button>();
        int taps = 0;
        button.onClick.AddListener(() => taps++);
        // LockScreen takes one second. The EventSystem is disabled by the next frame and refuses
        // the first click.
        UIManager.instance.LockScreen(1);
        Player.Step();
        Assert.False(GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled);
        Assert.False(Player.Click(button.gameObject));
        Player.Run(1.1f);
        Assert.True(Player.Click(button.gameObject));
        // Only the click made after 1.1 seconds counts.
        Assert.Equal(1, taps);
    }
}
