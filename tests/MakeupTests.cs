/*
 * Drives the makeup scenes through simulated play. Each test starts the host on a scene, reports a
 * face with CameraTests.Frame, and builds the scene's objects by hand. It then advances time with
 * Player.Run or Player.Step and checks Animator triggers, item sprites, painted parts, logs and
 * the face detector's native handle. Diy builds the DIY hierarchy that the first two tests share.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DlibFaceLandmarkDetector;
using DlibFaceLandmarkDetectorProject;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MakeupTests
{
    // The DIY view: four category buttons, the item view with its strip and the item template.
    static DIYEffectScene Diy()
    {
        // The first path is the return button inside the item view. The other four are the
        // category buttons, which the first test taps by these exact names.
        GameObject v = CameraTests.View("DIYItemView/box1/btn_return", "box1/GameObject/eye_shadow_1", "box1/GameObject/rouge_1",
            "box1/GameObject/headwear_1", "box1/GameObject/blusher_1");
        Host.Add<Animator>(v, "DIYItemView");
        ScrollRect s = CameraTests.Strip(v, "DIYItemView/box1/ScrollRect");
        Host.Add<Image>(CameraTests.Item(s.transform, "Item"), "Icon");
        // Particles goes under the view's parent, so it is a sibling of the view and not a child.
        Host.Node(v.transform.parent.gameObject, "Particles");
        v.AddComponent<TakingPhotoOfDiy>().captureShot = v.transform.Find("Flash").gameObject;
        // The view is activated only after TakingPhotoOfDiy and its captureShot are set.
        v.SetActive(true);
        DIYEffectScene d = new GameObject("Scene").AddComponent<DIYEffectScene>();
        d.gameObject.AddComponent<Renderer>();
        d.photoTakingOfDIYView = v;
        return d;
    }

    [Fact]
    public void DiyCategoriesListTheirIconsAndAPickPaintsOnlyItsPart()
    {
        Host.Start("DIYEffectScene");
        CameraTests.Frame(true);
        DIYEffectScene s = Diy();
        // PhotoTakingView is another child of the view's parent, and its Animator triggers record
        // the face prompts.
        GameObject v = s.photoTakingOfDIYView, f = v.transform.parent.Find("PhotoTakingView").gameObject;
        Transform items = v.transform.Find("DIYItemView/box1/ScrollRect/Content");
        Player.Run(1.5f);
        // With every slot null, nothing may be painted before an item is picked.
        CameraTests.Paint(s, null, null, null);
        // No makeup yet: losing and finding the face prompts nothing.
        CameraTests.Frame(false, s);
        Player.Run(0.3f);
        CameraTests.Frame(true, s);
        Player.Run(0.3f);
        Assert.Empty(f.GetComponent<Animator>().triggers);

        // Each entry is "button:folder". For "blusher_1:Blusher" the test taps
        // box1/GameObject/blusher_1 and loads sprites from UI/diy/DiyItemIcons/BlusherIcons/.
        foreach (string c in new[] { "eye_shadow_1:EyeShadow", "headwear_1:HeadWear", "blusher_1:Blusher", "rouge_1:Rouge" })
        {
            Host.Tap(v, "box1/GameObject/" + c.Split(':')[0]);
            Player.Run(2.6f);
            // The strip must hold exactly four children, named 0 to 3 in that order.
            Assert.Equal("0123", string.Concat(Enumerable.Range(0, items.childCount).Select(i => items.GetChild(i).name)));
            string[] icons = { "1-1", "1-2", "2-1" };
            // Children 1 to 3 are matched to icons 1-1, 1-2 and 2-1 in turn. Child 0 has no icon
            // check.
            for (int i = 1; i <= 3; i++)
            {
                Assert.Same(Resources.Load<Sprite>("UI/diy/DiyItemIcons/" + c.Split(':')[1] + "Icons/" + icons[i - 1]),
                    items.GetChild(i).Find("Icon").GetComponent<Image>().sprite);
            }
            // Rouge comes last and does not return, so its item view stays open for the item picks
            // below.
            if (c.StartsWith("rouge")) break;
            Host.Tap(v, "DIYItemView/box1/btn_return");
            // Box1 must be back and the strip hidden at once, before any time passes.
            Assert.True(v.transform.Find("box1").gameObject.activeSelf && !items.gameObject.activeInHierarchy);
            Player.Run(0.4f);
        }

        // Item 2 under rouge must paint "lips2" into the first paint slot only.
        Assert.True(Player.Click(items.Find("2").gameObject));
        Player.Step();
        CameraTests.Paint(s, "lips2", null, null);
        CameraTests.Frame(false, s);
        Player.Run(0.3f);
        Assert.True(f.activeSelf);
        CameraTests.Frame(true, s);
        Player.Run(0.3f);
        // Once makeup is on, losing the face shows the prompt and finding it again fires "in" and
        // then "out".
        Assert.Equal(new[] { "in", "out" }, f.GetComponent<Animator>().triggers);
        // Item 0 clears the makeup, so every slot is empty again.
        Assert.True(Player.Click(items.Find("0").gameObject));
        Player.Step();
        CameraTests.Paint(s, null, null, null);
    }

    [Fact]
    public void DiyHidesShowsTakesAPhotoAndOpensTheOtherScreens()
    {
        Host.Start("DIYEffectScene");
        CameraTests.Frame(true);
        GameObject v = Diy().photoTakingOfDIYView;
        Player.Run(1.5f);
        CameraTests.HidesAndShows(v);
        // The first photo in a fresh storage folder is expected as Photo0.png, with the DIY popup.
        CameraTests.Photo(v, "Photo0.png", PopupType.eDiy);
        CameraTests.Opens(v, "box/btn_diy", "BuildInEffectScene");
        CameraTests.Opens(v, "box/btn_photo", "PhotoDecoration");
        Player.Step();
        // Once another screen opens, neither ad handler may still be set.
        Assert.Null(Plugin_Ext.PluginManager.Instance.OnAdsShowHandler);
        Assert.Null(Plugin_Ext.PluginManager.Instance.OnAdsRemoveHandler);
    }

    [Fact]
    public void WithoutTheFaceModelNothingIsFoundOrDrawn()
    {
        Host.Start("BuildInEffectScene");
        CameraTests.Frame(true);
        // The model file is deleted before the scene is built, so loading must fail: nothing is
        // painted and a log names the file.
        File.Delete(Path.Combine(Application.persistentDataPath, "shape_predictor_68_face_landmarks.dat"));
        BuildInEffectScene s = CameraTests.BuildIn();
        Player.Run(0.5f);
        CameraTests.Paint(s, null, null, null);
        Assert.Contains(Host.Logs, l => l.Contains("shape_predictor_68_face_landmarks.dat"));
    }

    [Fact]
    public void SceneDisposesItsDetectorOnce()
    {
        Host.Start("BuildInEffectScene");
        CameraTests.Frame(true);
        BuildInEffectScene s = CameraTests.BuildIn();
        Player.Step();
        BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        // The private field is declared on WebCamTextureToMatScene, and reading it from s works
        // because BuildInEffectScene derives from it.
        FaceLandmarkDetector d = (FaceLandmarkDetector)typeof(WebCamTextureToMatScene).GetField("faceLandmarkDetector", hidden).GetValue(s);
        FieldInfo native = typeof(DisposableDlibObject).GetField("nativeObj", hidden);
        Assert.NotEqual(IntPtr.Zero, native.GetValue(d));
        // Unity destroys the object at the end of the frame, so the disposal checks wait one Step.
        UnityEngine.Object.Destroy(s.gameObject);
        Player.Step();
        Assert.True(d.IsDisposed);
        Assert.Equal(IntPtr.Zero, native.GetValue(d));
        Assert.Throws<ObjectDisposedException>(() => d.ThrowIfDisposed());
        Assert.Throws<ObjectDisposedException>(() => d.Detect());
        // A second Dispose must not throw, and the detector stays disposed.
        d.Dispose();
        Assert.True(d.IsDisposed);
    }
}
