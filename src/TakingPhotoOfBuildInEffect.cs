/*
 * Runs the built-in filter photo view. Awake finds its buttons by child path, wires them,
 * schedules the background music and voice-over, hides both item boxes and starts in the "show
 * your face" state. Start then gives every scroll item a click handler and quietly selects the
 * first one. The scene calls RecognisedFace and UrgeUserFace when a face is found or lost, and
 * these show or hide the boxes through showAll. A chosen item is forwarded to onClickItemCallBack
 * only when it is fully visible and unlocked. The camera button runs a countdown coroutine that
 * captures the screen, saves a JPG and opens a popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.IO;

public class TakingPhotoOfBuildInEffect : MonoBehaviour
{
    /// <summary>
    /// 照相DIY滤镜按钮
    /// </summary>
    public Button takingPhotoOfDiyBtn;
    /// <summary>
    /// 照片装饰按钮
    /// </summary>
    public Button photoDecorationBtn;
    /// <summary>
    /// 滚动栏控制按钮
    /// </summary>
    public Button itemsDownBtn, itemsUpBtn;
    /// <summary>
    /// 拍照按钮
    /// </summary>
    public Button takingPhotoBtn;
    /// <summary>
    /// 滚动栏
    /// </summary>
    private ScrollRect scrollRect;
    /// <summary>
    /// 预制件挂载父节点
    /// </summary>
    private Transform itemsParent;
    /// <summary>
    /// 动画组件
    /// </summary>
    private Animator animator;
    /// <summary>
    /// 照相界面动画
    /// </summary>
    private Animator faceFrameAnimator;

    /// <summary>
    /// 一共有多少个滤镜
    /// </summary>
    public int totalItemNum;
    /// <summary>
    /// 更新滤镜
    /// </summary>
    public UnityAction<Transform> onUpdateItemCallBack;
    /// <summary>
    /// 点击滤镜
    /// </summary>
    public UnityAction<Transform> onClickItemCallBack;
    /// <summary>
    /// 拍照获得的照片数据
    /// </summary>
    private byte[] m_bytes;
    /// <summary>
    /// 照片存放路径
    /// </summary>
    private string m_tempPath;
    /// <summary>
    /// 单例类
    /// </summary>
    public static TakingPhotoOfBuildInEffect instance = null;
    /// <summary>
    /// 进入滤镜界面初始化时是否触发
    /// </summary>
    private int clickItemTimes = 0;
    /// <summary>
    /// 选中滤镜坐标
    /// </summary>
    private RectTransform selectedItem;
    /// <summary>
    /// 放人脸的框
    /// </summary>
    private Transform faceFrame;
    /// <summary>
    /// 显示滤镜按钮
    /// </summary>
    private Button showBoxBtn;
    /// <summary>
    /// 点击滤镜时生成的粒子效果
    /// </summary>
    private GameObject itemClickParticle;
    /// <summary>
    /// True while the item strip is expanded. OnScrollRectControlBtn flips it, and
    /// RestoreShowAndHideBtns sets it back to true.
    /// </summary>
    private bool showItems = true;
    /// <summary>
    /// Holds the scroll position from the previous OnScrollRect call. It is compared with the new
    /// one to tell real movement from rest.
    /// </summary>
    private Vector2 lastPos = Vector2.zero;

    /// <summary>
    /// 拍照时的闪光效果
    /// </summary>
    public GameObject captureShot;

    /// <summary>
    /// When false, ShowClickParticle returns at once and the click sound is skipped.
    /// InitScrollItems turns it off only around the first, automatic selection.
    /// </summary>
    private bool showParticle = true;
    /// <summary>
    /// True while the item boxes are shown. RecognisedFace and UrgeUserFace check it so that
    /// repeated detections don't replay the show or hide.
    /// </summary>
    private bool showAll = false;

    /// <summary>
    /// Needs sibling objects named "popupCanvas" and "PhotoTakingView" under the same parent, and
    /// children at the "box/..." and "btn_up" paths. Find returns null for a missing child, and the
    /// following GetComponent call then throws. Buttons found here replace any set in the
    /// Inspector.
    /// </summary>
    void Awake()
    {
        Transform popupCanvas = transform.parent.Find("popupCanvas");
        gameObject.AddComponent<HomeAndShopBtnDeal>().parentTransform = popupCanvas;

        instance = this;
        animator = transform.GetComponent<Animator>();
        faceFrameAnimator = transform.parent.Find("PhotoTakingView").GetComponent<Animator>();
        takingPhotoOfDiyBtn = transform.Find("box/btn_diy").GetComponent<Button>();
        photoDecorationBtn = transform.Find("box/btn_photo").GetComponent<Button>();
        itemsDownBtn = transform.Find("box/btn_down").GetComponent<Button>();
        itemsUpBtn = transform.Find("box/btn_up").GetComponent<Button>();
        takingPhotoBtn = transform.Find("box/btn_camera").GetComponent<Button>();
        takingPhotoOfDiyBtn.onClick.AddListener(OnTakingPhotoOfDiyBtn);
        photoDecorationBtn.onClick.AddListener(OnPhotoDecorationBtn);
        itemsDownBtn.onClick.AddListener(OnScrollRectControlBtn);
        itemsUpBtn.onClick.AddListener(OnScrollRectControlBtn);
        takingPhotoBtn.onClick.AddListener(OnTakingPhotoBtn);

        // Only the down button is visible at first, which matches showItems starting true.
        itemsDownBtn.gameObject.SetActive(true);
        itemsUpBtn.gameObject.SetActive(false);

        scrollRect = transform.GetComponentInChildren<ScrollRect>();
        itemsParent = scrollRect.GetComponentInChildren<GridLayoutGroup>().transform;
        scrollRect.onValueChanged.AddListener(OnScrollRect);

        faceFrame = transform.parent.Find("PhotoTakingView");

        //播放背景音乐
        ScheduleManager.Schedule(() =>
        {
            
            AudioManager.Instance.PlayBgMusic(Resources.Load<AudioClip>(ConstDefine.SOUND_EFFECT_BUILD_IN_BG), true);
            AudioManager.Instance.PlaySoundEffect(ConstDefine.VOICE_OVER_BUILD_IN, 1, 0);//加载解说语音
        }, 0);


        showBoxBtn = transform.Find("btn_up").GetComponent<Button>();
        showBoxBtn.onClick.AddListener(OnShowBoxBtn);

        // Both boxes stay hidden until OnShowBoxBtn runs, normally from RecognisedFace.
        transform.Find("box1").gameObject.SetActive(false);
        transform.Find("box").gameObject.SetActive(false);

        //默认吼用户放人脸
        UrgeUserFace();

        PluginManager.Instance.OnAdsRemoveHandler += OnCloseVideo;
        PluginManager.Instance.OnAdsShowHandler += OnAdsShow;
    }

    void Start()
    {
        // Runs after Awake, so scrollRect, itemsParent and the button listeners already exist when
        // the first item is selected.
        InitScrollItems();
    }

    void OnDestroy()
    {
        PluginManager.Instance.OnAdsRemoveHandler -= OnCloseVideo;
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShow;
    }

    public void OnCloseVideo(AdType adType)
    {
        if (adType == AdType.kADTypeVideo)
        {
            AudioManager.Instance.PlayBgMusic(Resources.Load<AudioClip>(ConstDefine.SOUND_EFFECT_BUILD_IN_BG), true);
        }
    }

    public void OnAdsShow(AdType adType)
    {
        if (adType == AdType.kADTypeVideo)
        {
            AudioManager.Instance.StopBgMusic();
            AudioManager.Instance.StopAllMusic();
        }
    }

    /// <summary>
    /// Each child of the grid gets a ScrollRectItemClickHandle, added if it is missing, which sends
    /// clicks to OnClickItem and is locked by its child index. The first child is then toggled on
    /// and clicked with showParticle false, so it makes no sound or particle. Because
    /// clickItemTimes is still 0, that first call can still play a voice line if the item is
    /// visible and unlocked.
    /// </summary>
    private void InitScrollItems()
    {
        Transform firstItem = null;
        int childCount = itemsParent.childCount;
        Transform child;
        for (int i = 0; i < childCount; i++)
        {
            child = itemsParent.GetChild(i);
            ScrollRectItemClickHandle itemClickHandle = child.GetComponent<ScrollRectItemClickHandle>();
            if (itemClickHandle == null)
            {
                itemClickHandle = child.gameObject.AddComponent<ScrollRectItemClickHandle>();
            }
            itemClickHandle.onClickItem = OnClickItem;
            itemClickHandle.InitLock(ItemType.eBuildIn, i);
            if (i == 0)
            {
                firstItem = child;
            }
        }
        if (firstItem != null)
        {
            firstItem.GetComponent<Toggle>().isOn = true;
            showParticle = false;
            OnClickItem(firstItem);
            showParticle = true;
        }
    }

    public void OnTakingPhotoOfDiyBtn()
    {
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_BUTTON_CLICK_2, 1, 0);
        Debug.Log("进入照片DIY界面");
        UIManager.OpenTakingPhotoOfDIY();
    }

    public void OnPhotoDecorationBtn()
    {
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_BUTTON_CLICK_2, 1, 0);
        Debug.Log("进入照片装饰界面");
        UIManager.OpenPhotoDecorationScene();
    }

    /// <summary>
    /// Both strip buttons share this handler, and showItems decides whether the strip is hidden or
    /// shown. Taps are locked for LOCK_SCREEN_TIME_SHOW_HIDE (0.3 s) while the animation plays. The
    /// up and down buttons then swap, so only the one that undoes the action is visible.
    /// </summary>
    public void OnScrollRectControlBtn()
    {
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_BUTTON_CLICK_2, 1, 0);
        if (showItems)
        {
            animator.SetTrigger("hide");
            UIManager.instance.LockScreen(ConstDefine.LOCK_SCREEN_TIME_SHOW_HIDE);
            AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_HIDE, 1, 0);
            showItems = false;
            itemsUpBtn.gameObject.SetActive(true);
            itemsDownBtn.gameObject.SetActive(false);
        }
        else
        {
            animator.SetTrigger("show");
            UIManager.instance.LockScreen(ConstDefine.LOCK_SCREEN_TIME_SHOW_HIDE);
            AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_SHOW, 1, 0);
            showItems = true;
            itemsUpBtn.gameObject.SetActive(false);
            itemsDownBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 恢复滚动栏的上下收缩控制按钮
    /// </summary>
    private void RestoreShowAndHideBtns()
    {
        showItems = true;
        itemsUpBtn.gameObject.SetActive(false);
        itemsDownBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// 判断滚动条某children是否完全可视
    /// </summary>
    /// <param name="subRect"></param>
    /// <param name="rect"></param>
    /// <returns></returns>
    bool FullVisible(Transform subRect, Transform rect)
    {
        // Corner 0 is bottom-left and corner 2 is top-right, and only x is compared, with 5 units
        // of slack on each side. For example, if the viewport spans x = 100 to 900, an item
        // spanning 97 to 300 counts as visible, because 97 > 95.
        bool ret = false;
        Vector3[] arrSubRectCorners = new Vector3[4];
        Vector3[] arrRectCorners = new Vector3[4];
        RectTransform subRectTrans = subRect.GetComponent<RectTransform>();
        RectTransform rectTrans = rect.GetComponent<RectTransform>();
        subRectTrans.GetWorldCorners(arrSubRectCorners);
        rectTrans.GetWorldCorners(arrRectCorners);
        if (arrSubRectCorners[0].x > (arrRectCorners[0].x - 5) && arrSubRectCorners[2].x < (arrRectCorners[2].x + 5))
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// 添加滚动条改变值监听，监听滚动事件，对说话动画和选中特效效果做处理
    /// </summary>
    /// <param name="v2"></param>
    public void OnScrollRect(Vector2 v2)
    {
        // A change under 0.01 from the previous call is treated as stopped and ends the scroll
        // sound. Any larger change starts it looping.
        if (Vector2.Distance(v2, lastPos) < 0.01f)
        {
            AudioManager.Instance.StopMusicByPath(ConstDefine.SOUND_SCROLL_RECT);
        }
        else
        {
            AudioManager.Instance.PlayMusic(ConstDefine.SOUND_SCROLL_RECT, 1, true, false);
        }
        lastPos = v2;

        // The selected item's glow follows its visibility and ownership, so it disappears when the
        // item scrolls partly out of view.
        if (selectedItem != null)
        {
            if (FullVisible(selectedItem, scrollRect.transform) && IapManager.instance.CheckRights(GameData.instance.itemType, int.Parse(selectedItem.name)))
            {
                selectedItem.Find("ItemSelectedParticles").gameObject.SetActive(true);
            }
            else
            {
                selectedItem.Find("ItemSelectedParticles").gameObject.SetActive(false);
            }
        }
        Transform child;
        int childCount = itemsParent.childCount;
        // Only fully visible items can be toggled, so a clipped item can't be picked.
        for (int i = 0; i < childCount; i++)
        {
            child = itemsParent.GetChild(i);
            if (FullVisible(child, scrollRect.transform))
            {
                child.GetComponent<Toggle>().interactable = true;
            }
            else
            {
                child.GetComponent<Toggle>().interactable = false;
            }
        }
    }

    /// <summary>
    /// First clears particles on every item: ItemSelectedParticles must exist on each child, while
    /// ItemClickParticles is optional. itemType is set to eBuildIn before the rights check so the
    /// check uses that category. If the item is clipped or not owned, it is only flagged on its
    /// handler as clicked, and onClickItemCallBack is not called.
    /// </summary>
    void OnClickItem(Transform clickedTransform)
    {
        Debug.Log("clicked: " + clickedTransform.name);
        Transform child;
        int childCount = itemsParent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            child = itemsParent.GetChild(i);
            child.Find("ItemSelectedParticles").gameObject.SetActive(false);
            if (child.Find("ItemClickParticles") != null)
            {
                child.Find("ItemClickParticles").gameObject.SetActive(false);
            }
        }

        selectedItem = clickedTransform.GetComponent<RectTransform>();
        GameData.instance.itemType = ItemType.eBuildIn;
        if (FullVisible(clickedTransform, scrollRect.transform) && IapManager.instance.CheckRights(GameData.instance.itemType, int.Parse(clickedTransform.name)))
        {
            selectedItem.Find("ItemSelectedParticles").gameObject.SetActive(true);
            if (selectedItem.Find("ItemClickParticles") != null)
            {
                selectedItem.Find("ItemClickParticles").gameObject.SetActive(true);
            }

            if (showParticle)
            {
                AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_ITEM_CLICK, 1, 0);
            }

            ShowClickParticle();

            // Plays a voice line on every third accepted click: counts 0, 3, 6 and so on.
            if (clickItemTimes % 3 == 0)
            {
                // The integer overload excludes the upper bound, so this gives 1 to 6. For
                // example, 4 gives "Sounds/VoiceOver/Bt_4_".
                int randomValue = Random.Range(1, 7);
                string voice = ConstDefine.VOICE_OVER_BUILD_IN_ITEM_CLICK + randomValue + "_";
                AudioManager.Instance.PlaySoundEffect(voice , 1, 0);
            }
            clickItemTimes++;


            if (onClickItemCallBack != null)
            {
                onClickItemCallBack(clickedTransform);
            }
        }
        else
        {
            ScrollRectItemClickHandle scrollRectItemClickHandle = clickedTransform.GetComponent<ScrollRectItemClickHandle>();
            scrollRectItemClickHandle.clicked = true;
        }
    }

    /// <summary>
    /// 显示点击滤镜粒子效果
    /// </summary>
    void ShowClickParticle()
    {
        // Loads and instantiates the particle prefab once, then reuses it. It is set inactive and
        // then active so that an already active instance is enabled again on each call.
        if (!showParticle)
            return;
        if (itemClickParticle == null)
        {
            itemClickParticle = Instantiate(Resources.Load<GameObject>(ConstDefine.PARTICLE_ITEM_CLICK));
            itemClickParticle.SetActive(false);
        }
        itemClickParticle.SetActive(false);
        itemClickParticle.SetActive(true);
    }

    public void OnTakingPhotoBtn()
    {
        StartCoroutine(TakePhoto());
    }

    /// <summary>
    /// Moves both boxes 200 world units down before they are shown. It activates them after 0.05 s
    /// and returns the strip to its left end after SCROLL_DELAY_TIME (1 s). Taps are locked for 1 s
    /// during the "showAll" animation.
    /// </summary>
    public void OnShowBoxBtn()
    {
        showAll = true;
        UIManager.instance.LockScreen(1);
        animator.SetTrigger("showAll");
        Transform box1 = transform.Find("box1");
        Transform box = transform.Find("box");
        Vector3 oldPos = box1.position;
        oldPos.y -= 200;
        box1.position = oldPos;
        oldPos = box.position;
        oldPos.y -= 200;
        box.position = oldPos;
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_SHOW, 1, 0);
        ScheduleManager.Schedule(() =>
        {
            box1.gameObject.SetActive(true);
            box.gameObject.SetActive(true);
            showBoxBtn.gameObject.SetActive(false);
        }, 0.05f);
        ScheduleManager.Schedule(() =>
        {
            ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>());
        }, ConstDefine.SCROLL_DELAY_TIME);
    }

    /// <summary>
    /// The boxes are left active, and the "hideAll" animation hides them. The reveal button comes
    /// back after 0.5 s.
    /// </summary>
    public void OnHideBoxBtn()
    {
        showAll = false;
        UIManager.instance.LockScreen(1);
        animator.SetTrigger("hideAll");
        Transform box1 = transform.Find("box1");
        Transform box = transform.Find("box");
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_HIDE, 1, 0);
        ScheduleManager.Schedule(() =>
        {
            box1.gameObject.SetActive(true);
            box.gameObject.SetActive(true);
        }, 0.05f);
        ScheduleManager.Schedule(() =>
        {
            showBoxBtn.gameObject.SetActive(true);
        }, 0.5f);
        ScheduleManager.Schedule(() =>
        {
            ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>());
        }, ConstDefine.SCROLL_DELAY_TIME);
    }

    /// <summary>
    /// Locks taps for LOCK_SCREEN_TIME_TAKE_PHOTO, then shows the countdown and hides the panels.
    /// </summary>
    IEnumerator TakePhoto()
    {
        UIManager.instance.LockScreen(ConstDefine.LOCK_SCREEN_TIME_TAKE_PHOTO);
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_BUTTON_CLICK_2, 1, 0);
        Transform animTransform = transform.Find("CountDownCommon");
        animTransform.gameObject.SetActive(true);
        AudioManager.Instance.PlayMusic(ConstDefine.SOUND_EFFECT_COUNT_DOWN, 1, false, false);
        animator.SetTrigger("hideAll");
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_HIDE, 1, 0);
        float photoAnimTime = 2.5f;
        // The countdown waits 6 minus 2.5 = 3.5 seconds; with the 0.5-second flash and the 2.5 of
        // the photo reveal, that matches LOCK_SCREEN_TIME_TAKE_PHOTO of 6.5 in total.
        yield return new WaitForSeconds(6 - photoAnimTime);
        animTransform.gameObject.SetActive(false);
        AudioManager.Instance.StopMusicByPath(ConstDefine.SOUND_EFFECT_COUNT_DOWN);

        // The PhotoBox is shown and the 0.5 s flash plays before the capture.
        Transform photo = transform.Find("PhotoBox");
        photo.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_SHOW, 1, 0);
        animator.SetTrigger("showAll");
        animator.SetTrigger("takePhoto");
        
        // Leaves the strip in its expanded state, with the down button showing, for after the
        // photo.
        RestoreShowAndHideBtns();
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_TAKE_PHOTO_BTN, 1, 0);
        captureShot.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        captureShot.SetActive(false);

        // Moves the canvas tagged "Canvas" out to plane distance 10000 for one frame.
        // WaitForEndOfFrame lets that frame finish rendering before ReadPixels reads it. The old
        // distance is restored right after.
        Canvas topCanvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        float oldPlaneDistance = topCanvas.planeDistance;
        topCanvas.planeDistance = 10000;
        yield return new WaitForEndOfFrame();
        Texture2D texture = Capture();
        topCanvas.planeDistance = oldPlaneDistance;
        // The last photo's texture and sprite give way to this one's.
        Destroy(GameData.instance.capturedTexture);
        GameData.instance.capturedTexture = texture;//记录显示最近照片

        Rect rect = new Rect(0, 0, texture.width, texture.height);
        Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
        Image image = photo.GetComponent<Image>();
        // The sprite from the previous photo is destroyed before the new one replaces it.
        Destroy(image.overrideSprite);
        image.overrideSprite = sprite;
        // Encodes at JPG quality 90. SaveToLocal returns null when there are no bytes.
        m_bytes = texture.EncodeToJPG(90);
        m_tempPath = SaveToLocal();

        Debug.Log("Write to " + m_tempPath);

        // Waits out the 2.5 s photo animation before opening the popup.
        yield return new WaitForSeconds(photoAnimTime);
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_EFFECT_SHOW, 1, 0);
        UIManager.ShowBuildInPopUp(GetComponentInParent<Canvas>().transform);
    }

    /// <summary>
    /// Reads the full width and one row less than the screen height, starting at the bottom-left of
    /// the current render target. For example, 1920×1080 gives 1920×1079. It must run after the
    /// frame has rendered, which TakePhoto ensures.
    /// </summary>
    private Texture2D Capture()
    {
        //抓取摄像头图像  
        int w = Screen.width;
        int h = Screen.height - 1;
        Texture2D tex = new Texture2D(w, h, TextureFormat.RGB24, false);
        Rect rect = new Rect(0, 0, w, h);//读取点的范围，这里只设置了一个全屏范围  
        tex.ReadPixels(rect, 0, 0);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// File.WriteAllBytes replaces any existing file at the path. An IO error is thrown out of the
    /// TakePhoto coroutine.
    /// </summary>
    private string SaveToLocal()
    {
        if (m_bytes != null && m_bytes.Length > 0)
        {
            string path = GameData.instance.getPhotoSavePath();
            File.WriteAllBytes(path, m_bytes);  //写入并保存到本地文件
            return path;
        }
        return null;
    }

    /// <summary>
    /// Stops the warning loop that UrgeUserFace started, plays the recognition effects, sends the
    /// face frame "out" and shows the boxes if they are hidden.
    /// </summary>
    public void RecognisedFace()
    {
        AudioManager.Instance.StopMusicByPath(ConstDefine.SOUND_DU_DU_DU);
        ShowClickParticle();
        AudioManager.Instance.PlaySoundEffect(ConstDefine.SOUND_RECOGNITION, 1, 0); //人脸识别效果声音
        faceFrameAnimator.SetTrigger("out");
        if (!showAll)
        {
            OnShowBoxBtn();
        }
    }

    /// <summary>
    /// Loops the warning sound, sends the face frame "in" and hides the boxes if they are shown.
    /// </summary>
    public void UrgeUserFace()
    {
        AudioManager.Instance.PlayMusic(ConstDefine.SOUND_DU_DU_DU, 1, true, false);
        faceFrameAnimator.SetTrigger("in");

        if (showAll)
        {
            OnHideBoxBtn();
        }
    }
}
