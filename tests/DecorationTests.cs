/*
 * Drives the photo-decoration screen through a simulated player. Lay builds the scene's objects by
 * hand, wires them into PhotoDecoration and Decoration, then turns the screen on and steps one
 * frame so their startup runs with every field set. Each test calls Host.Start and then Lay, feeds
 * taps, pointer positions and touches through Player and Input, and checks animator triggers,
 * active flags, sprites, transforms and log lines. Find, Tap and Trigger resolve paths under the
 * canvas that Lay stores, so they work only after Lay. State also passes through statics such as
 * GameData.instance, PlayerPrefs and DragAndScale.usefull, and through environment variables.
 */
using System;
using System.IO;
using System.Linq;
using Plugin_Ext;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DecorationTests
{
    /// <summary>
    /// Path prefix of the item strip's content; an item name "0", "1" or "2" is appended to it, and
    /// the trailing slash is trimmed when the content itself is looked up.
    /// </summary>
    const string Items = "Screen/DIYItemView/box1/ScrollRect/content/";
    /// <summary>
    /// Root set by Lay; every path-based helper searches below it.
    /// </summary>
    GameObject canvas;
    Decoration deco;

    // The PhotoDecoration scene: the screen under "Canvas", the album beside it, the decorated photo and the camera.
    void Lay(Texture2D captured)
    {
        // Set before the screen is activated so that Decoration can build its photo from it; null
        // stands for no capture and is used by the album tests.
        GameData.instance.capturedTexture = captured;
        GameObject cam = new GameObject("Camera") { tag = "MainCamera" };
        // The camera sits at z = -10 so the scene at z = 0 is in front of it, and at x = y = 0 so
        // Mouse can map world points to pixels.
        cam.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        canvas = new GameObject("Canvas") { tag = "Canvas" };
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        TransformGuid guid = canvas.AddComponent<TransformGuid>();
        // The hint's layer and its two corner markers are nodes under "Guid"; the first test
        // expects the hint to show until the first click.
        guid.guidLayer = Host.Node(canvas, "Guid");
        guid.lbGuid = Host.Node(canvas, "Guid/lb");
        guid.rtGuid = Host.Node(canvas, "Guid/rt");

        GameObject album = Host.Node(canvas, "popupCanvas/photo");
        // The album starts hidden; btn_diy opens it.
        album.SetActive(false);
        album.AddComponent<Animator>();
        Host.Add<Button>(album, "BackButton");
        for (int i = 1; i <= 4; i++)
        {
            // For each i this puts an Image on "PhotoBox{i}/PhotoBox2" and a Button on
            // "PhotoBox{i}". As a result, "popupCanvas/photo/PhotoBox2" is the second box's
            // button, while the image sits one level deeper.
            Host.Add<Image>(album, "PhotoBox" + i + "/PhotoBox2").transform.parent.gameObject.AddComponent<Button>();
        }

        GameObject screen = Host.Node(canvas, "Screen");
        // Kept inactive while its components and fields are wired; activation below runs their
        // startup with everything in place.
        screen.SetActive(false);
        screen.AddComponent<Animator>();
        // The photo area: 4 x 6 world units round the origin.
        Host.Add<RectTransform>(screen, "DragRect").sizeDelta = new Vector2(4, 6);
        foreach (string b in new[] { "ParticleButton", "PhotoButton", "PasterButton", "CharacterButton" })
        {
            Host.Add<Button>(screen, "box1/GameObject/" + b);
        }
        foreach (string b in new[] { "box/btn_diy", "box/downloadbutton", "box/btn_down", "box/btn_up", "btn_home", "btn_shop",
            "DIYItemView/box1/btn_return", "PopupCommon/PopupBox/BtnHome", "PopupCommon/PopupBox/BtnGo", "Share/BackButton",
            "Share/HomeButton", "Share/BtnFaceBook", "Share/BtnInstogrom", "Share/BtnTwitter", "Share/BtnEmail" })
        {
            Host.Add<Button>(screen, b);
        }
        Host.Node(screen, "DIYItemView").AddComponent<Animator>();
        Host.Node(screen, "Share").AddComponent<Animator>();
        Host.Node(screen, "ItemClickedParticle");
        // 250 wide: of the three 100-wide items the third is half hidden while the strip is at the left.
        ScrollRect sr = Host.Add<ScrollRect>(screen, "DIYItemView/box1/ScrollRect");
        sr.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(250, 100);
        // Items are looked up later by name in this content node; the grid layout places them side
        // by side.
        sr.content = Host.Add<RectTransform>(sr.gameObject, "content");
        sr.content.gameObject.AddComponent<GridLayoutGroup>();
        GameObject item = Host.Node(sr.gameObject, "Item");
        item.AddComponent<RectTransform>();
        item.AddComponent<Toggle>();
        Host.Add<Image>(item, "Icon");
        Host.Node(item, "Particles");
        PhotoDecoration pd = screen.AddComponent<PhotoDecoration>();
        pd.shareAndSavePanel = screen.transform.Find("Share");
        pd.guidePhotoSelect = Host.Node(screen, "guidePhotoSelect");
        // Hidden at first; the album test expects it to appear when there is no capture but saved
        // photos exist.
        pd.guidePhotoSelect.SetActive(false);

        deco = new GameObject("Decoration").AddComponent<Decoration>();
        deco.spriteMask = Host.Add<SpriteMask>(deco.gameObject, "Mask");
        deco.photo = Host.Add<SpriteRenderer>(deco.gameObject, "Mask/Photo").gameObject;
        deco.photo.AddComponent<BoxCollider2D>();
        deco.frame = Host.Add<SpriteRenderer>(deco.gameObject, "Frame").gameObject;
        deco.photoDecoration = pd;
        deco.canvas = canvas;
        deco.lb = Host.Node(deco.gameObject, "LeftBottom");
        deco.rt = Host.Node(deco.gameObject, "RightTop");
        // The corners are 4 units apart in x and 3 in y; the save test expects a capture of that
        // region.
        deco.lb.transform.position = new Vector3(-2, -1.5f, 0);
        deco.rt.transform.position = new Vector3(2, 1.5f, 0);
        // Turning the screen on last means PhotoDecoration sees all its assigned fields when it
        // starts; the step then runs the first frame.
        screen.SetActive(true);
        Player.Step();
    }

    GameObject Find(string path)
    {
        return canvas.transform.Find(path).gameObject;
    }

    // Taps once input is unlocked, then lets a frame pass.
    void Tap(string path)
    {
        GameObject go = Find(path);
        // Keeps trying to click for up to 3 s until input accepts it; the path is the failure
        // message.
        Assert.True(Player.RunUntil(() => Player.Click(go), 3), path);
        Player.Step();
    }

    // The panel's back button plays "hide", closes the panel after 0.5 s and turns dragging back on.
    void BackHides(string panel)
    {
        Tap(panel + "/BackButton");
        Assert.Equal("hide", Trigger(panel));
        Player.Run(0.4f);
        Assert.True(Find(panel).activeSelf);
        Player.Run(0.2f);
        Assert.False(Find(panel).activeSelf);
        Assert.True(DragAndScale.usefull);
    }

    string Trigger(string path)
    {
        // The last trigger fired on the node's animator, or null if none has been fired.
        return Find(path).GetComponent<Animator>().triggers.LastOrDefault();
    }

    // The pointer at a world point (camera at the origin, 96 px per unit on the 540 x 960 screen).
    static void Mouse(float x, float y, bool held)
    {
        // Worked example: world (1, 0.5) maps to pixel (366, 528), and x = 2.5 maps to 510 px.
        Input.mousePosition = new Vector3(270 + 96 * x, 480 + 96 * y, 0);
        Input.SetMouseButton(held);
        Player.Step();
    }

    /// <summary>
    /// The first finger rests at the origin, and the second is `apart` px to its right. A nonzero
    /// turn marks the second finger as Moved with an upward delta of `turn` px, so its previous
    /// position was (apart, -turn).
    /// </summary>
    static void Fingers(float apart, float turn = 0)
    {
        Input.touches = new[]
        {
            new Touch { position = Vector2.zero, phase = TouchPhase.Stationary },
            new Touch { position = new Vector2(apart, 0), deltaPosition = new Vector2(0, turn), phase = turn == 0 ? TouchPhase.Stationary : TouchPhase.Moved },
        };
        Player.Step();
    }

    static bool Near(Vector3 a, Vector3 b)
    {
        // Positions count as equal within 0.001 units.
        return (a - b).magnitude < 1e-3f;
    }

    [Fact]
    public void DecorationShowsThePhotoAndItsPicksFrameAndAddStickers()
    {
        Host.Start("PhotoDecoration");
        Texture2D shot = new Texture2D(8, 6);
        Lay(shot);
        // The photo's sprite wraps the very texture that was captured.
        Assert.Same(shot, deco.photo.GetComponent<SpriteRenderer>().sprite.texture);

        // The scale hint shows until the first click, then never again.
        TransformGuid guid = canvas.GetComponent<TransformGuid>();
        Assert.True(guid.getActive());
        // A press and release at the origin count as the first click and clear the hint.
        Mouse(0, 0, true);
        Mouse(0, 0, false);
        Player.Step();
        Assert.False(guid.getActive());
        Assert.Equal(1, PlayerPrefs.GetInt("Guided"));

        // Photo comes last, so the frame is applied after all three stickers exist; the mask
        // checks below rely on that.
        foreach (string c in new[] { "Paster", "Particle", "Character", "Photo" })
        {
            Tap("Screen/box1/GameObject/" + c + "Button");
            Assert.False(Find("Screen/box1").activeSelf);
            Transform content = Find(Items.TrimEnd('/')).transform;
            // The strip holds three items named by index, and their icons are named by category
            // plus a 1-based number.
            Assert.Equal(new[] { "0", "1", "2" }, Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name));
            Assert.Equal(new[] { c + "1", c + "2", c + "3" }, Enumerable.Range(0, 3).Select(i => content.GetChild(i).Find("Icon").GetComponent<Image>().sprite.name));
            Player.Run(2.2f);
            if (c == "Photo")
            {
                // The half-hidden frame is refused until the strip is dragged to its right end.
                Tap(Items + "2");
                Assert.Null(deco.frame.GetComponent<SpriteRenderer>().sprite);
                // Shifting the content 50 px left moves the third item from 200–300 to 150–250,
                // which is fully inside the 250-wide view.
                content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-50, 0);
            }
            // Photo picks frame item 2 once it is fully shown; every other category picks item 0.
            Tap(Items + (c == "Photo" ? "2" : "0"));
            if (c != "Photo")
            {
                // Returning from the item view shows the category row again and fires "show" on
                // the screen animator.
                Tap("Screen/DIYItemView/box1/btn_return");
                Assert.True(Find("Screen/box1").activeSelf);
                Assert.False(Find("Screen/DIYItemView").activeSelf);
                Assert.Equal("show", Trigger("Screen"));
            }
        }

        Transform mask = deco.spriteMask.transform;
        // Each category adds its own child under the mask at its own depth (-1, -2, -3), so
        // stickers stack by category. Item 0's sprite is named "1".
        foreach (var (name, z) in new[] { ("Picture", -1), ("Particle", -2), ("Text", -3) })
        {
            Transform s = mask.Find(name);
            Assert.Equal(z, s.position.z);
            Assert.Equal("1", s.GetComponent<SpriteRenderer>().sprite.name);
            Assert.NotNull(s.GetComponent<DragAndScale>());
            Assert.NotNull(s.GetComponent<BoxCollider2D>());
        }

        // Frame 2 is 300 x 300 px: a 3 x 3 mask round the origin, its sprite and material on the photo and every sticker.
        Rect m = deco.spriteMask.maskSize;
        Assert.Equal((-1.5f, -1.5f, 3f, 3f), (m.x, m.y, m.width, m.height));
        Assert.Equal(300, deco.frame.GetComponent<SpriteRenderer>().sprite.texture.width);
        Assert.Equal("FrameMaskMat2", deco.spriteMask.maskMaterials[0].name);
        Assert.All(mask.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Same(deco.spriteMask.maskMaterials[0], r.material));
        // Four renderers: the photo plus one sticker per category.
        Assert.Equal(4, mask.GetComponentsInChildren<SpriteRenderer>().Length);

        // btn_down hides both the screen and the item view and hides itself; btn_up reverses this
        // and hides itself.
        Tap("Screen/box/btn_down");
        Assert.Equal(("hide", "hide"), (Trigger("Screen"), Trigger("Screen/DIYItemView")));
        Assert.False(Find("Screen/box/btn_down").activeSelf);
        Tap("Screen/box/btn_up");
        Assert.Equal(("show", "show"), (Trigger("Screen"), Trigger("Screen/DIYItemView")));
        Assert.True(Find("Screen/box/btn_down").activeSelf);
        Assert.False(Find("Screen/box/btn_up").activeSelf);

        // Frame 1 is locked: the click is only flagged for the item to handle.
        GameObject locked = Find(Items + "1");
        // Only 1 s is allowed because the item is visible and needs no scrolling.
        Assert.True(Player.RunUntil(() => Player.Click(locked), 1));
        Assert.True(locked.GetComponent<ScrollRectItemClickHandle>().clicked);
        // The mask keeps frame 2's 3-unit width.
        Assert.Equal(3f, deco.spriteMask.maskSize.width);
    }

    [Fact]
    public void StickersDragScaleRotateAndLeaveTheArea()
    {
        Host.Start("PhotoDecoration");
        Lay(new Texture2D(8, 6));
        Tap("Screen/box1/GameObject/ParticleButton");
        Player.Run(2.2f);
        Tap(Items + "0");
        Transform s = deco.spriteMask.transform.Find("Particle");
        SpriteRenderer sr = s.GetComponent<SpriteRenderer>();

        // Holding the pointer on the sticker fades it to 0.8 alpha and enlarges it 3 %. Releasing
        // the pointer restores both, as checked below.
        Mouse(0, 0, true);
        Assert.Equal(0.8f, sr.color.a);
        Assert.Equal(1.03f, s.localScale.x, 4);
        Mouse(1, 0.5f, true);
        Mouse(1, 0.5f, true);
        Mouse(1, 0.5f, false);
        // The sticker follows the pointer to (1, 0.5) and keeps its depth of -2.
        Assert.True(Near(new Vector3(1, 0.5f, -2), s.position));
        Assert.Equal(1f, sr.color.a);
        Assert.Equal(1f, s.localScale.x, 4);

        // Two fingers: a quarter turn of their line rotates the sticker, spreading scales it up to 2.5, pinching down to 0.3.
        Mouse(1, 0.5f, true);
        // The fingers' line was at -45° and is now at 0°, so the sticker turns by 45°.
        Fingers(200, 200);
        Assert.Equal(45f, s.rotation.eulerAngles.z, 2);
        for (int i = 0; i < 40; i++)
        {
            // Integer division holds each spread for two frames: 5000, 5000, 5150, 5150, up to
            // 5000 + 150 × 19 = 7850.
            Fingers(5000 + 150 * (i / 2));
        }
        Assert.InRange(s.localScale.x, 2.5f, 2.75f);
        for (int i = 0; i < 60; i++)
        {
            // Pinching back from 7850 in steps of 150 per two frames ends at 7850 - 150 × 29 =
            // 3500.
            Fingers(7850 - 150 * (i / 2));
        }
        Assert.InRange(s.localScale.x, 0.27f, 0.3f);
        // The touches are cleared before the release so that the release is handled as a single
        // pointer.
        Input.touches = new Touch[0];
        Mouse(1, 0.5f, false);

        // Out of the area the photo stays where it was; the sticker is deleted.
        Mouse(0, 0, true);
        Mouse(2.5f, 0, true);
        Mouse(2.5f, 0, true);
        Mouse(2.5f, 0, false);
        Assert.True(Near(Vector3.zero, deco.photo.transform.position));
        Mouse(1, 0.5f, true);
        Mouse(2.5f, 0.5f, true);
        Mouse(2.5f, 0.5f, true);
        // The sticker was destroyed, which the platform's overloaded == reports as null.
        Assert.True(s == null);
        Assert.NotNull(deco.photo.GetComponent<SpriteRenderer>());
    }

    [Fact]
    public void AlbumShowsTheFourNewestPhotosAndAPickReplacesThePhoto()
    {
        Host.Start("PhotoDecoration");
        for (int w = 10; w < 15; w++)
        {
            // Five photos with widths 10 to 14 are written in order, so 14 is the newest.
            File.WriteAllBytes(GameData.instance.getPhotoSavePath(), new Texture2D(w, 4).EncodeToJPG(90));
        }
        Lay(null);
        Assert.True(Find("Screen/guidePhotoSelect").activeSelf);
        // Texture count before the album loads, so the four new textures can be counted.
        int textures = Resources.FindObjectsOfTypeAll<Texture2D>().Length;
        Tap("Screen/box/btn_diy");
        Assert.False(Find("Screen/guidePhotoSelect").activeSelf);
        // Opening the album turns dragging off.
        Assert.False(DragAndScale.usefull);
        Player.Run(0.3f);
        // One texture a photo.
        Assert.Equal(textures + 4, Resources.FindObjectsOfTypeAll<Texture2D>().Length);
        Assert.Equal(new[] { 14, 13, 12, 11 }, Enumerable.Range(1, 4).Select(i => Find("popupCanvas/photo/PhotoBox" + i + "/PhotoBox2").GetComponent<Image>().sprite.texture.width));

        Transform photo = deco.photo.transform;
        // The photo is moved, scaled and rotated so that a pick can be seen to reset all three.
        photo.localScale = new Vector3(2, 2, 1);
        photo.localRotation = Quaternion.Euler(new Vector3(0, 0, 30));
        photo.localPosition = new Vector3(1, 1, 0);
        // This is the second box, which holds the second-newest photo (width 13).
        Tap("popupCanvas/photo/PhotoBox2");
        Assert.Equal(13, deco.photo.GetComponent<SpriteRenderer>().sprite.texture.width);
        Assert.True(Near(Vector3.one, photo.localScale) && Near(Vector3.zero, photo.localPosition));
        Assert.Equal(0f, photo.localRotation.eulerAngles.z, 3);
        Player.Run(0.6f);

        // Reopens the album so its back button can be checked.
        Tap("Screen/box/btn_diy");
        Player.Run(0.2f);
        BackHides("popupCanvas/photo");
    }

    [Fact]
    public void SaveAndShareCapturesTheFrameSavesItAndHandsItOn()
    {
        // The plug-in bridge is up before the screen, as in the app; a screen from an earlier start must not keep this one from saving.
        for (int i = 0; i < 2; i++)
        {
            Host.Start("PhotoDecoration");
            Assert.NotNull(PluginManager.Instance);
            Lay(new Texture2D(8, 6));
        }
        // The save must leave no extra texture behind.
        int textures = Resources.FindObjectsOfTypeAll<Texture2D>().Length;
        Tap("Screen/box/downloadbutton");
        Assert.False(DragAndScale.usefull);
        Assert.Equal(textures, Resources.FindObjectsOfTypeAll<Texture2D>().Length);
        // LeftBottom to RightTop spans 4 x 3 units, 384 x 288 px.
        Texture2D shot = new Texture2D(2, 2);
        Assert.True(shot.LoadImage(GameData.shareImgBytes));
        Assert.Equal((384, 288), (shot.width, shot.height));
        // Collects .jpg files one directory level below persistent data.
        Func<string[]> album = () => Directory.GetDirectories(Application.persistentDataPath).SelectMany(d => Directory.GetFiles(d, "*.jpg")).ToArray();
        Assert.Single(album());
        Assert.Contains("Alert: Photo saved in album.", Host.Logs);

        Player.Run(0.5f);
        foreach (string b in new[] { "BtnFaceBook", "BtnInstogrom", "BtnTwitter", "BtnEmail" })
        {
            Tap("Screen/Share/" + b);
        }
        // One share button logs only the byte count.
        Assert.Contains("Share to Instagram: \"\", " + GameData.shareImgBytes.Length + " bytes", Host.Logs);
        foreach (string to in new[] { "Facebook", "Twitter", "Email" })
        {
            // Each of the other three logs a file path after its last ", ", and that file holds
            // the shared bytes.
            string line = Host.Logs.Single(l => l.StartsWith("Share to " + to));
            Assert.Equal(GameData.shareImgBytes, File.ReadAllBytes(line.Substring(line.LastIndexOf(", ") + 2)));
        }

        BackHides("Screen/Share");

        // Refused on Android: the failure alert, nothing saved; home from the panel.
        Environment.SetEnvironmentVariable("UNITY_PERMISSION", "denied");
        Player.Run(1);
        Tap("Screen/box/downloadbutton");
        Assert.Contains("Alert: Fail to save. This app does not have the access to your photos or videos.", Host.Logs);
        Assert.Single(album());
        Player.Run(0.5f);
        Tap("Screen/Share/HomeButton");
        // Going home passes through the Loading scene, with Home as the next scene.
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "Loading", 1));
        Assert.Equal("Home", Loading.nextScene);
    }

    [Fact]
    public void WithoutPhotosThePopupOpensHomeOrTheCameraAndTheAlbumIsEmpty()
    {
        foreach (var (button, scene) in new[] { ("BtnHome", "Home"), ("BtnGo", "BuildInEffectScene") })
        {
            Host.Start("PhotoDecoration");
            Lay(null);
            // With no capture and no saved photos, the common popup shows at startup.
            Assert.True(Find("Screen/PopupCommon").activeSelf);
            Tap("Screen/box/btn_diy");
            Player.Run(0.2f);
            // Tapping an empty box leaves the album open and the photo without a sprite.
            Tap("popupCanvas/photo/PhotoBox1");
            Player.Run(0.6f);
            Assert.True(Find("popupCanvas/photo").activeSelf);
            Assert.Null(deco.photo.GetComponent<SpriteRenderer>().sprite);

            Tap("Screen/PopupCommon/PopupBox/" + button);
            Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "Loading", 1));
            Assert.Equal(scene, Loading.nextScene);
        }
    }

    [Fact]
    public void TransformGuidesMoveOnlyWhileActive()
    {
        Host.Start("PhotoDecoration");
        // A bare hint outside any screen, with only its two corner markers set.
        TransformGuid g = new GameObject("Guid").AddComponent<TransformGuid>();
        Transform lb = (g.lbGuid = new GameObject("lb")).transform;
        Transform rt = (g.rtGuid = new GameObject("rt")).transform;
        rt.position = new Vector3(1, 1, 0);
        Player.Run(0.5f);
        // While inactive, the markers stay hidden and do not move.
        Assert.False(lb.gameObject.activeSelf || rt.gameObject.activeSelf);
        Assert.True(Near(Vector3.zero, lb.position));

        g.setActive(true, GuidType.kMove);
        Player.Run(2 * Player.FrameTime);
        // In move mode, two frames raise only the lower-left marker, to y = 0.04; the upper-right
        // marker stays hidden.
        Assert.True(Near(new Vector3(0, 0.04f, 0), lb.position));
        Assert.False(rt.gameObject.activeSelf);
        g.setActive(true, GuidType.kScale);
        Player.Step();
        // In scale mode, both markers shift outward along the diagonal by 0.06.
        Assert.True(Near(new Vector3(-0.06f, -0.06f, 0), lb.position) && Near(new Vector3(1.06f, 1.06f, 0), rt.position));
        g.setActive(true, GuidType.kRotate);
        Player.Step();
        // In rotate mode, the markers sit 0.07 outward in x at their original heights.
        Assert.True(Near(new Vector3(-0.07f, 0, 0), lb.position) && Near(new Vector3(1.07f, 1, 0), rt.position));

        g.setActive(false);
        Player.Run(0.5f);
        Assert.False(lb.gameObject.activeSelf);
        // Turning the hint off hides the markers and leaves them where they were.
        Assert.True(Near(new Vector3(-0.07f, 0, 0), lb.position) && Near(new Vector3(1.07f, 1, 0), rt.position));
    }
}
