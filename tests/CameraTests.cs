/*
 * Builds the camera screen's object tree by hand (a tagged Canvas holding a view with its buttons
 * and a scroll strip of toggle items) and feeds it a generated 64×64 webcam image whose path is
 * put in UNITY_WEBCAM_IMAGE. Each test calls Host.Start first, then advances with Player.Step,
 * Player.Run or Player.RunUntil and checks the outcome: face pixels under the picked filter,
 * Animator trigger counts, playing clips, the scene left in Loading.nextScene, saved files and
 * toggle states. The frame is written before the scene is built; to swap it later, Frame is given
 * the scene so its camera helper is initialized again. Singletons such as GameData.instance,
 * AudioManager.Instance and PluginManager.Instance carry state across the steps of a test.
 */
using System;
using System.IO;
using System.Linq;
using DlibFaceLandmarkDetectorProject;
using OpenCVForUnity;
using Plugin_Ext;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CameraTests
{
    /// <summary>
    /// The oval's colour; Paint compares the shown pixels against it, blended with a mask colour or
    /// bare.
    /// </summary>
    static readonly Color32 Skin = new Color32(230, 190, 160, 255);
    // The box of the oval that Frame draws: x 12..51, y 4..59.
    static readonly Rect Box = new Rect(12, 4, 40, 56);

    // The camera's image (a face-coloured oval on a plain ground, or the ground alone) and the face model.
    internal static void Frame(bool face, Component scene = null)
    {
        // face + ".png" gives True.png or False.png, so the face and empty frames never overwrite
        // each other.
        string dir = Application.persistentDataPath, png = Path.Combine(dir, face + ".png");
        // A one-byte file under the landmark model's file name in persistentDataPath, written
        // before any camera starts.
        File.WriteAllBytes(Path.Combine(dir, "shape_predictor_68_face_landmarks.dat"), new byte[1]);
        Color32[] px = new Color32[64 * 64];
        for (int i = 0; i < px.Length; i++)
        {
            // Column and row are scaled so the oval test x*x + y*y <= 1 covers columns 12..51 and
            // rows 4..59; column 12 gives x = -0.975 (inside), column 11 gives -1.025 (outside).
            double x = (i % 64 - 31.5) / 20, y = (i / 64 - 31.5) / 28;
            px[i] = face && x * x + y * y <= 1 ? Skin : new Color32(40, 90, 40, 255);
        }
        Texture2D t = new Texture2D(64, 64);
        t.SetPixels32(px);
        File.WriteAllBytes(png, t.EncodeToPNG());
        Environment.SetEnvironmentVariable("UNITY_WEBCAM_IMAGE", png);
        // With a scene given, its helper is initialized again after the variable points at the new
        // image; the face-prompt test swaps frames this way.
        if (scene != null) scene.GetComponent<WebCamTextureToMatHelper>().Initialize();
    }

    // Lips, left eye and left cheek on the frame its renderer shows: the skin under the named mask, or bare (null).
    internal static void Paint(WebCamTextureToMatScene s, string lips, string eye, string cheek)
    {
        string[] masks = { lips, eye, cheek };
        // Fractions of Box for lips, eye and cheek; lips land on column 12 + 0.5*40 = 32 and row
        // (int)(4 + 0.22*56) = 16, index 16*64 + 32 = 1056.
        float[] u = { .5f, .3f, .2f }, v = { .22f, .55f, .42f };
        Texture2D shown = (Texture2D)s.GetComponent<Renderer>().material.mainTexture;
        for (int i = 0; i < 3; i++)
        {
            Color32 a = shown.GetPixels32()[(int)(Box.y + v[i] * Box.height) * 64 + (int)(Box.x + u[i] * Box.width)];
            // A mask's colour is the first pixel of its texture under mask/BuildIn; a null mask
            // expects bare Skin.
            Color32 m = masks[i] == null ? Skin : Resources.Load<Texture2D>("mask/BuildIn/" + masks[i]).GetPixels32()[0];
            // Expected colour is Skin moved toward the mask colour by its alpha per channel, and e
            // sums the absolute r, g and b gaps; a mask r of 255 at alpha 128 expects 230 +
            // 25*128/255 ≈ 242.5.
            float e = Math.Abs(Skin.r + (m.r - Skin.r) * m.a / 255f - a.r) + Math.Abs(Skin.g + (m.g - Skin.g) * m.a / 255f - a.g)
                + Math.Abs(Skin.b + (m.b - Skin.b) * m.a / 255f - a.b);
            // The tolerance of 4 covers all three channels together, not each.
            Assert.True(e < 4, masks[i] + " at " + i + ": " + a);
        }
    }

    internal static bool Playing(string clip)
    {
        // True when any AudioSource on the AudioManager is playing a clip of that name.
        return AudioManager.Instance.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip.name == clip);
    }

    internal static int Count(GameObject go, string trigger)
    {
        // Counts every entry equal to the trigger, so a trigger set twice counts 2.
        return go.GetComponent<Animator>().triggers.Count(t => t == trigger);
    }

    // A tap on a button that opens a screen through the Loading scene.
    internal static void Opens(GameObject v, string button, string scene)
    {
        // Cleared first, so the check sees only the scene this tap sets.
        Loading.nextScene = "";
        Host.Tap(v, button);
        Player.Step();
        Assert.Equal(scene, Loading.nextScene);
    }

    static void Prefabs()
    {
        GameObject store = new GameObject("Store");
        store.AddComponent<Animator>();
        // Builds the Store and PopupCommon objects with buttons under the paths given, then
        // registers each under its Prefabs path for Resources.Load.
        foreach (string b in new[] { "btn_close", "btn_restore", "Box1/btn_1.99", "Box2/btn_0.99" }) Host.Add<Button>(store, "StoreBbox/" + b);
        Resources.Register("Prefabs/Store", store);
        GameObject popup = new GameObject("PopupCommon");
        foreach (string b in new[] { "BtnHome", "BtnGo", "BtnClose" }) Host.Add<Button>(popup, "PopupBox/" + b);
        Resources.Register("Prefabs/PopupCommon", popup);
    }

    // The tagged Canvas with popupCanvas, PhotoTakingView and a camera view, inactive until its script is added.
    internal static GameObject View(params string[] buttons)
    {
        Prefabs();
        GameObject c = new GameObject("Canvas");
        c.tag = "Canvas";
        c.AddComponent<Canvas>();
        Host.Node(c, "popupCanvas");
        Host.Add<Animator>(c, "PhotoTakingView");
        GameObject v = Host.Node(c, "View");
        v.SetActive(false);
        v.AddComponent<Animator>();
        // Extra buttons come first, then box/btn_diy, photo, down, up and camera, then btn_up,
        // btn_home and btn_shop at the view's root; the root btn_up is a different node from
        // box/btn_up.
        foreach (string b in buttons.Concat(new[] { "diy", "photo", "down", "up", "camera" }.Select(b => "box/btn_" + b)).Concat(new[] { "btn_up", "btn_home", "btn_shop" }))
            Host.Add<Button>(v, b);
        // PhotoBox, CountDownCommon and Flash start inactive; Photo checks each of them turning on
        // and off.
        Host.Add<Image>(v, "PhotoBox").gameObject.SetActive(false);
        Host.Node(v, "CountDownCommon").SetActive(false);
        Host.Node(v, "Flash").SetActive(false);
        return v;
    }

    // A strip 300 wide (world x -150..150) whose content, 400 wide, is anchored at its left.
    internal static ScrollRect Strip(GameObject v, string path)
    {
        ScrollRect s = Host.Add<ScrollRect>(v, path);
        s.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
        GameObject c = Host.Node(s.gameObject, "Content");
        s.content = c.AddComponent<RectTransform>();
        s.content.sizeDelta = new Vector2(400, 100);
        // With pivot and anchors at the left middle, anchoredPosition.x is the gap from the
        // viewport's left edge to the content's; 0 shows content 0..300, -100 shows 100..400.
        s.content.pivot = s.content.anchorMin = s.content.anchorMax = new Vector2(0, .5f);
        // The grid's default 100×100 cells and zero spacing give (400 + 0.001) / 100 = 4 per row,
        // so items 0..3 sit at 0, 100, 200 and 300 from the content's left.
        c.AddComponent<GridLayoutGroup>();
        return s;
    }

    // An item of the strip, placed by the content's grid.
    internal static GameObject Item(Transform parent, string name)
    {
        GameObject i = Host.Node(parent.gameObject, name);
        i.AddComponent<RectTransform>();
        i.AddComponent<Toggle>();
        Host.Node(i, "ItemSelectedParticles");
        Host.Node(i, "ItemClickParticles");
        // Lock starts off on every item; the filter test finds it on for item 1 once the scene has
        // run.
        Host.Node(i, "Lock").SetActive(false);
        return i;
    }

    // Filters "0".."3", 100 wide each from the content's left end: the first three fully in the strip once it is at the left.
    internal static BuildInEffectScene BuildIn()
    {
        GameObject v = View();
        ScrollRect s = Strip(v, "box1/ScrollRect");
        for (int i = 0; i < 4; i++) Item(s.content, "" + i);
        v.AddComponent<TakingPhotoOfBuildInEffect>().captureShot = v.transform.Find("Flash").gameObject;
        v.SetActive(true);
        BuildInEffectScene b = new GameObject("Scene").AddComponent<BuildInEffectScene>();
        // Paint reads the frame from this Renderer's material.mainTexture.
        b.gameObject.AddComponent<Renderer>();
        b.photoTakingOfBuildInEffectsView = v;
        return b;
    }

    /// <summary>
    /// Reads whether the EventSystem on the object named EventSystem is enabled; the scroll test
    /// expects it off while the strip moves.
    /// </summary>
    static bool InputOn { get { return GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled; } }

    [Fact]
    public void FilterPickPaintsTheFaceAndALockedOneOpensTheStore()
    {
        Host.Start("BuildInEffectScene");
        Frame(true);
        BuildInEffectScene s = BuildIn();
        Transform items = s.photoTakingOfBuildInEffectsView.transform.Find("box1/ScrollRect/Content");
        // One step in, the click sound is not playing yet.
        Player.Step();
        Assert.False(Playing("Bt_Click+粒子音效"));
        // After three seconds the first filter is picked and painted on the face.
        Player.Run(3);
        Assert.True(items.Find("0").GetComponent<Toggle>().isOn);
        Paint(s, "lips1", "eyeshadow1", "blush1");
        Assert.True(items.gameObject.activeInHierarchy);

        // Picking item 2 paints the third masks and plays the click sound.
        Assert.True(Player.Click(items.Find("2").gameObject));
        Player.Step();
        Paint(s, "lips3", "eyeshadow3", "blush3");
        Assert.True(Playing("Bt_Click+粒子音效"));

        Assert.True(items.Find("1/Lock").gameObject.activeSelf);
        // Item 1 is locked: its click opens ShoppingUI under popupCanvas, and the face keeps the
        // third masks.
        Assert.True(Player.Click(items.Find("1").gameObject));
        Player.Run(0.1f);
        Assert.NotNull(items.root.Find("popupCanvas").GetComponentInChildren<ShoppingUI>());
        Paint(s, "lips3", "eyeshadow3", "blush3");
    }

    [Fact]
    public void FacePromptsOnceEachWayAndAVideoAdPausesCameraAndMusic()
    {
        Host.Start("BuildInEffectScene");
        Frame(true);
        BuildInEffectScene s = BuildIn();
        GameObject v = s.photoTakingOfBuildInEffectsView, f = v.transform.parent.Find("PhotoTakingView").gameObject;
        GameObject showBtn = v.transform.Find("btn_up").gameObject;
        for (int i = 1; i <= 2; i++)
        {
            Player.Run(1);
            // On pass i, "in" and "out" on PhotoTakingView have each been set i times, showAll i
            // times and hideAll once fewer.
            Assert.Equal(new[] { i, i }, new[] { Count(f, "in"), Count(f, "out") });
            Assert.Equal(new[] { i, i - 1 }, new[] { Count(v, "showAll"), Count(v, "hideAll") });
            Assert.False(showBtn.activeSelf || Playing("electronic-warning-signal-with-pulsing-low-beep"));
            // With no face for a second, "in" is set once more, the root btn_up shows and the
            // warning beep plays; the face then returns for the next pass.
            Frame(false, s);
            Player.Run(1);
            Assert.Equal(new[] { i + 1, i }, new[] { Count(f, "in"), Count(f, "out") });
            Assert.True(showBtn.activeSelf && Playing("electronic-warning-signal-with-pulsing-low-beep"));
            Frame(true, s);
        }

        WebCamTextureToMatHelper camera = s.GetComponent<WebCamTextureToMatHelper>();
        Assert.True(camera.IsPlaying() && Playing("funny-loop"));
        // A video ad shown stops the camera and the music; its removal starts both again.
        PluginManager.Instance.OnAdsShowHandler(AdType.kADTypeVideo);
        Assert.False(camera.IsPlaying() || Playing("funny-loop"));
        PluginManager.Instance.OnAdsRemoveHandler(AdType.kADTypeVideo);
        Assert.True(camera.IsPlaying() && Playing("funny-loop"));
        // Leaving the scene takes its ad handlers with it.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
        Player.Step();
        Assert.Null(PluginManager.Instance.OnAdsShowHandler);
        Assert.Null(PluginManager.Instance.OnAdsRemoveHandler);
    }

    [Fact]
    public void StripHidesAndShowsAndButtonsOpenDiyAndDecoration()
    {
        Host.Start("BuildInEffectScene");
        Frame(true);
        GameObject v = BuildIn().photoTakingOfBuildInEffectsView;
        Player.Run(3);
        HidesAndShows(v);
        Opens(v, "box/btn_diy", "DIYEffectScene");
        Opens(v, "box/btn_photo", "PhotoDecoration");
    }

    // The strip's down button hides it and swaps in the up button, which shows it again.
    internal static void HidesAndShows(GameObject v)
    {
        Host.Tap(v, "box/btn_down");
        Assert.True(v.transform.Find("box/btn_up").gameObject.activeSelf);
        Player.Run(0.5f);
        Host.Tap(v, "box/btn_up");
        Assert.True(v.transform.Find("box/btn_down").gameObject.activeSelf);
        // Each button sets its own Animator trigger once: down sets hide, up sets show.
        Assert.Equal(new[] { 1, 1 }, new[] { Count(v, "hide"), Count(v, "show") });
        Player.Run(0.5f);
    }

    // After a tap on the camera button: countdown, flash, capture, the saved JPEG and the popup under the canvas.
    internal static void Photo(GameObject v, string file, PopupType type)
    {
        // Nulled so the texture read later is this capture's.
        GameData.instance.capturedTexture = null;
        Host.Tap(v, "box/btn_camera");
        GameObject count = v.transform.Find("CountDownCommon").gameObject, flash = v.transform.Find("Flash").gameObject;
        Assert.True(count.activeSelf);
        // The countdown is still on at 3.4 seconds and off by 3.6, when the flash comes on; the
        // flash is off again 3.2 seconds later.
        Player.Run(3.4f);
        Assert.True(count.activeSelf);
        Player.Run(0.2f);
        Assert.False(count.activeSelf);
        Assert.True(flash.activeSelf);
        Player.Run(3.2f);
        Assert.False(flash.activeSelf);
        Texture2D t = GameData.instance.capturedTexture;
        // The captured texture is the screen's width by one row less than its height, 540×959 with
        // the stub Screen.
        Assert.Equal(new[] { Screen.width, Screen.height - 1 }, new[] { t.width, t.height });
        Assert.Same(t, v.transform.Find("PhotoBox").GetComponent<Image>().overrideSprite.texture);
        byte[] jpg = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, file));
        // FF D8 is the JPEG start-of-image marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.Take(2));
        // The popup is made a child of the canvas, the view's parent.
        Assert.Equal(v.transform.parent, v.transform.parent.GetComponentInChildren<TakePhotoPopUp>().transform.parent);
        Assert.Equal(type, TakePhotoPopUp.type);
    }

    [Fact]
    public void PhotoIsSavedAsTheNextPhotoAndOpensThePopup()
    {
        Host.Start("BuildInEffectScene");
        Frame(true);
        GameObject v = BuildIn().photoTakingOfBuildInEffectsView;
        Player.Run(3);
        // One path is taken here, so the capture takes the next one: Photo1.png.
        GameData.instance.getPhotoSavePath();
        Photo(v, "Photo1.png", PopupType.eBuildIn);
    }

    [Fact]
    public void PopupButtonsOpenHomeDecorationOrTheCameraItCameFrom()
    {
        Host.Start("BuildInEffectScene");
        Prefabs();
        // Each row gives the popup (diy or build-in), the button to tap and the scene it must
        // open.
        foreach (string[] c in new[] { new[] { "", "BtnClose", "BuildInEffectScene" }, new[] { "diy", "BtnClose", "DIYEffectScene" },
            new[] { "diy", "BtnHome", "Home" }, new[] { "", "BtnGo", "PhotoDecoration" } })
        {
            // A fresh canvas each pass, so GetChild(0) is that pass's popup.
            Transform canvas = new GameObject("Canvas").transform;
            if (c[0] == "diy") UIManager.ShowDiyPopUp(canvas); else UIManager.ShowBuildInPopUp(canvas);
            Player.Step();
            Loading.nextScene = "";
            Host.Tap(canvas.GetChild(0).gameObject, "PopupBox/" + c[1]);
            Assert.True(Player.RunUntil(() => Loading.nextScene == c[2], 1), c[2]);
            Player.Step();
        }
    }

    [Fact]
    public void SavePathsRotateTenPhotosListedNewestFirst()
    {
        Host.Start("Home");
        string dir = Application.persistentDataPath + "/";
        // Without saved files the list is empty.
        Assert.Empty(GameData.instance.listAllPhoto());
        for (int i = 0; i < 12; i++)
        {
            string path = GameData.instance.getPhotoSavePath();
            // Paths run Photo0..Photo9 and then wrap, so calls 10 and 11 give Photo0 and Photo1
            // again.
            Assert.Equal(dir + "Photo" + i % 10 + ".png", path);
            File.WriteAllBytes(path, new byte[1]);
        }
        File.Delete(dir + "Photo5.png");
        // Photo1 and Photo0 were written last and come first, then 9 down to 2, with the deleted
        // Photo5 left out.
        Assert.Equal(new[] { 1, 0, 9, 8, 7, 6, 4, 3, 2 }.Select(i => dir + "Photo" + i + ".png"), GameData.instance.listAllPhoto());
    }

    [Fact]
    public void StripScrollsBackLeftWithInputLockedAndOnlyWholeItemsArePickable()
    {
        Host.Start("BuildInEffectScene");
        Frame(true);
        ScrollRect s = BuildIn().photoTakingOfBuildInEffectsView.GetComponentInChildren<ScrollRect>(true);
        RectTransform content = s.content;
        Toggle[] items = content.GetComponentsInChildren<Toggle>(true);
        Player.Run(3);
        ScrollRectHelper.instance.ScrollToLeft(s.GetComponent<RectTransform>(), content);
        // Right after the call the content sits 100 to the left, showing items 1..3, and then
        // moves back toward 0.
        Assert.Equal(-100, content.anchoredPosition.x);
        Player.Run(0.1f);
        Assert.InRange(content.anchoredPosition.x, -99.9f, -1);
        Assert.False(InputOn);
        // Mid-scroll, say x = -50, the view covers content 50..350: items 1 and 2 are whole, items
        // 0 and 3 cut, so only 1 and 2 are interactable.
        Assert.Equal(new[] { false, true, true, false }, items.Select(t => t.interactable));
        // The scroll sound loops while the strip moves and stops once it comes to rest.
        Player.Run(0.3f);
        Assert.True(Playing("Scroll 02"));
        Player.Run(1.2f);
        Assert.InRange(content.anchoredPosition.x, -0.5f, 0.5f);
        Assert.True(InputOn);
        Assert.False(Playing("Scroll 02"));
        // At rest at 0 the view covers content 0..300, so items 0..2 are whole and item 3 is out
        // of view.
        Assert.Equal(new[] { true, true, true, false }, items.Select(t => t.interactable));
    }
}
