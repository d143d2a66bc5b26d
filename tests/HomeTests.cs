/*
 * Drives the Home scene. Open builds the canvas tree Home looks up, keeps it inactive until Home
 * and its download fields are attached, then steps one frame. Tests cover intro timing and
 * skipping; the rate, privacy, quit and shop buttons; scene launches that depend on permission;
 * and the model check, which unzips a zip already in place or downloads one from a local HTTP
 * server. Environment variables pick reachability, permission and download host for the host
 * layer, while Home.playAnimation and Loading.nextScene are statics set before or read after each
 * run.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    const string Model = "shape_predictor_68_face_landmarks.dat";
    /// <summary>
    /// Expected unpacked size of the model; a zip whose entry is only 100 bytes is treated
    /// differently.
    /// </summary>
    const int Size = 72400000;
    /// <summary>
    /// Set by Open so tests can read Home's download fields.
    /// </summary>
    static Home home;

    static string Active { get { return SceneManager.GetActiveScene().name; } }
    static bool Shown(GameObject go, string path) { return go.transform.Find(path).gameObject.activeSelf; }
    static Animator Anim(GameObject go, string path) { return go.transform.Find(path).GetComponent<Animator>(); }

    // Home's scene as Home looks it up, off line unless told, then its first frame.
    static GameObject Open(bool intro, bool online = false)
    {
        // Only the offline case sets reachability here; the online case leaves the variable as it
        // is.
        if (!online) Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", "none");
        Home.playAnimation = intro;
        GameObject go = new GameObject("Canvas");
        // Inactive so that Home starts only on activation, after its fields are assigned.
        go.SetActive(false);
        foreach (string p in new[] { "home/FilterBtnAnim/btn_special effects", "home/PhotoDecorationBtnAnim/btn_photo_album", "home/ShopBtn", "home/BtnRateUs", "home/BtnP", "ReturnToEndBtn",
            "popupCanvas/RateUsView/BtnClose", "popupCanvas/RateUsView/BtnOk", "popupCanvas/QuitGameView/BtnClose", "popupCanvas/QuitGameView/BtnOk", "downloadCanvas/NoNetworkView/BtnClose" })
            Host.Add<Button>(go, p);
        foreach (string p in new[] { "home", "home/FilterBtnAnim/btn_special effects", "home/PhotoDecorationBtnAnim/btn_photo_album", "popupCanvas/RateUsView", "model" })
            Host.Add<Animator>(go, p);
        Host.Node(go, "home/PhotoDecorationBtnAnim/Home_particle").SetActive(false);
        Host.Node(go, "popupCanvas/QuitGameView").SetActive(false);
        home = go.AddComponent<Home>();
        home.downloadCanvas = Host.Node(go, "downloadCanvas");
        home.noInternetDialog = Host.Node(go, "downloadCanvas/NoNetworkView");
        home.noInternetDialog.SetActive(false);
        home.progressObj = Host.Node(go, "downloadCanvas/Progress");
        home.progressbar = home.progressObj.AddComponent<Scrollbar>();
        go.SetActive(true);
        Player.Step();
        return go;
    }

    // A zip holding the model, stored unpacked at the given size.
    static byte[] Zip(int size)
    {
        MemoryStream ms = new MemoryStream();
        // leaveOpen keeps the memory stream usable after the archive is disposed; disposing writes
        // the archive's directory, so the bytes are read only afterwards.
        using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        using (Stream s = zip.CreateEntry(Model, CompressionLevel.NoCompression).Open())
            s.Write(new byte[size]);
        return ms.ToArray();
    }

    [Fact]
    public void IntroShowsHomeThenButtonsThenAds()
    {
        Host.Start("Home");
        GameObject go = Open(true);
        Assert.Contains("home", Anim(go, "model").triggers);
        // At 7.3 s the home panel is still hidden, and by 8.6 s it is shown.
        Player.Run(7.3f);
        Assert.False(Shown(go, "home"));
        Player.Run(1.3f);
        Assert.True(Shown(go, "home"));
        // Too late to skip once the logo particle is out.
        Host.Tap(go, "ReturnToEndBtn");
        Assert.DoesNotContain("toEnd", Anim(go, "model").triggers);
        // No "btns" trigger has fired by 10.8 s, but it has by 11.1 s; the ad log appears within 2
        // s after that.
        Player.Run(2.2f);
        Assert.Empty(Anim(go, "home").triggers);
        Player.Run(0.3f);
        Assert.Contains("btns", Anim(go, "home").triggers);
        Assert.False(Shown(go, "ReturnToEndBtn"));
        Assert.DoesNotContain("ShowAd 2720", Host.Logs);
        Player.Run(2);
        Assert.Contains("ShowAd 2720", Host.Logs);
    }

    [Fact]
    public void SkipEndsTheIntroAtOnce()
    {
        Host.Start("Home");
        GameObject go = Open(true);
        Player.Run(1);
        Host.Tap(go, "ReturnToEndBtn");
        Assert.True(Shown(go, "home"));
        // Skipping shows the panel at once, stops its animator and hides the skip button.
        Assert.False(Anim(go, "home").enabled || Shown(go, "ReturnToEndBtn"));
        Assert.Contains("toEnd", Anim(go, "model").triggers);
        // Even 13 s later, the intro never fires the panel's triggers.
        Player.Run(13);
        Assert.Empty(Anim(go, "home").triggers);
    }

    [Fact]
    public void RateUsPrivacyQuitAndShop()
    {
        Host.Start("Home");
        StoreTests.Layout();
        GameObject go = Open(false);
        foreach (string b in new[] { "BtnClose", "BtnOk" })
        {
            Host.Tap(go, "home/BtnRateUs");
            Assert.True(Shown(go, "popupCanvas/RateUsView"));
            Host.Tap(go, "popupCanvas/RateUsView/" + b);
            // The dialog closes 0.4 s after either button.
            Player.Run(0.4f);
            Assert.False(Shown(go, "popupCanvas/RateUsView"));
        }
        // Only the Ok button opens the store link, so exactly one such log line appears.
        Assert.Single(Host.Logs, l => l.StartsWith("OpenURL: market:"));
        Host.Tap(go, "home/BtnP");
        Assert.Contains(Host.Logs, l => l.StartsWith("OpenURL: http"));
        // Escape opens the quit dialog; Close dismisses it without quitting, and Ok quits.
        foreach (string b in new[] { "BtnClose", "BtnOk" })
        {
            Assert.DoesNotContain("Application.Quit", Host.Logs);
            Input.PressKey(KeyCode.Escape);
            Player.Step();
            Assert.True(Shown(go, "popupCanvas/QuitGameView"));
            Host.Tap(go, "popupCanvas/QuitGameView/" + b);
            Assert.False(Shown(go, "popupCanvas/QuitGameView"));
        }
        Assert.Contains("Application.Quit", Host.Logs);
        Host.Tap(go, "home/ShopBtn");
        Assert.NotNull(go.transform.Find("popupCanvas").GetComponentInChildren<ShoppingUI>());
    }

    [Theory]
    [InlineData("home/FilterBtnAnim/btn_special effects", "BuildInEffectScene", 1.5f)]
    [InlineData("home/PhotoDecorationBtnAnim/btn_photo_album", "PhotoDecoration", 2f)]
    public void GrantedPermissionOpensTheSceneAfterTheVoiceOver(string button, string scene, float seconds)
    {
        Host.Start("Home");
        // Cleared so that the value read afterwards comes from this tap.
        Loading.nextScene = string.Empty;
        GameObject go = Open(false);
        Host.Tap(go, button);
        // The scene is still Home 0.1 s before the voice-over ends and becomes Loading within 0.3
        // s after that.
        Player.Run(seconds - 0.1f);
        Assert.Equal("Home", Active);
        Assert.True(Player.RunUntil(() => Active == "Loading", 0.3f));
        Assert.Equal(scene, Loading.nextScene);
    }

    [Fact]
    public void DeniedPermissionOpensNothing()
    {
        Host.Start("Home");
        GameObject go = Open(false);
        // Set after Open, so Home's startup is unaffected.
        Environment.SetEnvironmentVariable("UNITY_PERMISSION", "denied");
        Host.Tap(go, "home/FilterBtnAnim/btn_special effects");
        Host.Tap(go, "home/PhotoDecorationBtnAnim/btn_photo_album");
        Player.Run(3);
        Assert.Equal("Home", Active);
        // Input stays enabled after the refusals.
        Assert.True(GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled);
    }

    [Fact]
    public void ShortZipOffLineShowsTheDialogWhoseCloseQuits()
    {
        Host.Start("Home");
        string dir = Application.persistentDataPath;
        // A zip with a 100-byte entry found while offline: nothing is extracted, and the
        // no-network dialog shows.
        File.WriteAllBytes(Path.Combine(dir, Model + ".zip"), Zip(100));
        GameObject go = Open(false);
        Assert.True(home.downloadCanvas.activeSelf && home.noInternetDialog.activeSelf);
        Assert.False(File.Exists(Path.Combine(dir, Model)));
        Host.Tap(go, "downloadCanvas/NoNetworkView/BtnClose");
        Player.Run(0.4f);
        Assert.False(home.noInternetDialog.activeSelf);
        // Closing the dialog quits the app.
        Assert.Contains("Application.Quit", Host.Logs);
    }

    [Fact]
    public void FullZipInPlaceIsUnzippedOffLine()
    {
        Host.Start("Home");
        string dir = Application.persistentDataPath;
        try
        {
            File.WriteAllBytes(Path.Combine(dir, Model + ".zip"), Zip(Size));
            Open(false);
            Assert.Equal(Size, new FileInfo(Path.Combine(dir, Model)).Length);
            // A full zip is unpacked without showing any download UI.
            Assert.False(home.downloadCanvas.activeSelf || home.progressObj.activeSelf || home.noInternetDialog.activeSelf);
        }
        finally
        {
            // Deletes persistent data so the large files do not reach later tests.
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void MissingModelIsDownloadedAndUnzipped()
    {
        Host.Start("Home");
        string dir = Application.persistentDataPath;
        byte[] zip = Zip(Size);
        // Port 0 makes the system pick a free port; the listener is stopped so that HttpListener
        // can take that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string host = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        HttpListener http = new HttpListener();
        http.Prefixes.Add(host + "/");
        http.Start();
        try
        {
            // Serves the zip once, as the download host would.
            Task.Run(async () =>
            {
                HttpListenerContext c = await http.GetContextAsync();
                c.Response.ContentLength64 = zip.Length;
                await c.Response.OutputStream.WriteAsync(zip);
                c.Response.Close();
            });
            // Points the download at the local server.
            Environment.SetEnvironmentVariable("UNITY_WWW_HOST", host);
            Open(false, true);
            // Polls for up to 3000 × 10 ms, stepping Home each time, until the download canvas
            // hides or the dialog shows.
            for (int i = 0; i < 3000 && home.downloadCanvas.activeSelf && !home.noInternetDialog.activeSelf; i++)
            {
                Thread.Sleep(10);
                Player.Step();
            }
            // One more frame lets Home finish after the loop exits.
            Player.Step();
            Assert.Equal(zip.Length, new FileInfo(Path.Combine(dir, Model + ".zip")).Length);
            Assert.Equal(Size, new FileInfo(Path.Combine(dir, Model)).Length);
            Assert.False(home.downloadCanvas.activeSelf || home.progressObj.activeSelf);
            // The progress bar ends full.
            Assert.Equal(1, home.progressbar.size);
        }
        finally
        {
            http.Stop();
            Directory.Delete(dir, true);
        }
    }
}
