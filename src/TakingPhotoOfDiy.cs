/*
 * Runs a makeup photo screen. Awake looks up buttons and views by fixed child paths, wires their
 * click handlers and the plugin's ad events, and starts the intro animation and sounds. Choosing
 * one of four categories sets GameData.instance.itemType, swaps the first row for a scrollable
 * second row, and has InitDiyItems fill that row from icon sprites loaded from Resources. An
 * accepted item click goes out through onClickItem and sets isMakeUp, which gates RecognisedFace
 * and UrgeUserFace. The camera button runs TakePhoto, which captures the screen into a texture
 * kept in GameData, writes it to disk as JPG and then opens a popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TakingPhotoOfDiy : MonoBehaviour
{
    public Button eyeShadowBtn;
    public Button rougeBtn;
    public Button headWearBtn;
    public Button blusherBtn;
    public Button hideBtn;
    public Button showBtn;
    public Button inEffectBtn;
    public Button photoDecorationBtn;
    public Button takingPhotoBtn;
    public Button returnBtn;

    public Animator animator;
    public Animator secondItemsAnimator;
    public Animator faceFrameAnimator;
    public Transform secondItemsView;
    public Transform firstItemsView;
    public Transform scrollRect;
    public Transform itemsParent;
    public Transform scrollItem;
    /// <summary>
    /// Invoked by OnClickItem only for an item that is fully visible and passes the rights check;
    /// while it is null, clicks are not forwarded and isMakeUp keeps its previous value.
    /// </summary>
    public UnityAction<Transform, ItemType, int> onClickItem;
    /// <summary>
    /// Last item accepted by OnClickItem; OnScrollRect turns its selected particles on or off as it
    /// scrolls into or out of full view.
    /// </summary>
    private RectTransform selectedItem;
    private GameObject particles;
    /// <summary>
    /// True while the panels are shown; OnHideBtn flips it on each press, and
    /// RestoreShowAndHideBtns sets it back to true.
    /// </summary>
    private bool show = true;
    private Transform faceFrame;
    private Button showBoxBtn;
    /// <summary>
    /// Path of the voice-over started by the last accepted click, so OnClickItem can stop it before
    /// starting a new one; it stays empty until the first accepted click.
    /// </summary>
    private string lastPlayFile = string.Empty;
    /// <summary>
    /// Scroll position from the previous OnScrollRect call, used to tell whether the list is still
    /// moving.
    /// </summary>
    private Vector2 lastPos = Vector2.zero;
    private bool showAll = true;
    /// <summary>
    /// Set to true after accepting any item other than "0", and to false after accepting "0", but
    /// only while onClickItem is assigned; the face methods do nothing while it is false.
    /// </summary>
    private bool isMakeUp = false;
    public GameObject captureShot;
    /// <summary>
    /// Created on the first ShowItemClickParticle call and reused after that.
    /// </summary>
    private GameObject itemClickParticle;

    void Awake()
    {
        var popupCanvas = transform.parent.Find("popupCanvas");
        // The sibling named popupCanvas becomes the parent transform for HomeAndShopBtnDeal.
        gameObject.AddComponent<HomeAndShopBtnDeal>().parentTransform = popupCanvas;
        
        // Each of these paths must exist, because Transform.Find returns null for a missing child
        // and the chained GetComponent call then throws.
        eyeShadowBtn = transform.Find("box1/GameObject/eye_shadow_1").GetComponent<Button>();
        rougeBtn = transform.Find("box1/GameObject/rouge_1").GetComponent<Button>();
        headWearBtn = transform.Find("box1/GameObject/headwear_1").GetComponent<Button>();
        blusherBtn = transform.Find("box1/GameObject/blusher_1").GetComponent<Button>();
        eyeShadowBtn.onClick.AddListener(OnEyeShadowBtn);
        rougeBtn.onClick.AddListener(OnRougeBtn);
        headWearBtn.onClick.AddListener(OnHeadWearBtn);
        blusherBtn.onClick.AddListener(OnBlusherBtn);
        
        hideBtn = transform.Find("box/btn_down").GetComponent<Button>();
        showBtn = transform.Find("box/btn_up").GetComponent<Button>();
        inEffectBtn = transform.Find("box/btn_diy").GetComponent<Button>();
        photoDecorationBtn = transform.Find("box/btn_photo").GetComponent<Button>();
        takingPhotoBtn = transform.Find("box/btn_camera").GetComponent<Button>();
        // Only one of the two toggle buttons is visible at a time, and both go to OnHideBtn, which
        // uses show to decide which way to switch.
        hideBtn.gameObject.SetActive(true);
        showBtn.gameObject.SetActive(false);
        hideBtn.onClick.AddListener(OnHideBtn);
        showBtn.onClick.AddListener(OnHideBtn);
        inEffectBtn.onClick.AddListener(OnInEffectBtn);
        photoDecorationBtn.onClick.AddListener(OnPhotoDecorationBtn);
        takingPhotoBtn.onClick.AddListener(OnTakingPhotoBtn);

        firstItemsView = transform.Find("box1");
        secondItemsView = transform.Find("DIYItemView");
        // The second row stays hidden until a category button is pressed.
        secondItemsView.gameObject.SetActive(false);
        returnBtn = secondItemsView.Find("box1/btn_return").GetComponent<Button>();
        returnBtn.onClick.AddListener(OnReturnBtn);
        scrollRect = transform.Find("DIYItemView/box1/ScrollRect");
        itemsParent = scrollRect.GetComponent<ScrollRect>().content;
        scrollItem = scrollRect.Find("Item");
        // The template item stays inactive; InitDiyItems clones it and activates each clone.
        scrollItem.gameObject.SetActive(false);
        // Each scroll event updates the scroll sound, the selected item's particles and which
        // items accept clicks.
        scrollRect.GetComponent<ScrollRect>().onValueChanged.AddListener(OnScrollRect);
        
        faceFrame = transform.parent.Find("PhotoTakingView");
        faceFrame.gameObject.SetActive(false);
        
        animator = GetComponent<Animator>();
        secondItemsAnimator = transform.Find("DIYItemView").GetComponent<Animator>();
        faceFrameAnimator = faceFrame.GetComponent<Animator>();

        // The particle object is looked up by its full scene path; OnClickItem restarts it when
        // item "0" is clicked.
        particles = GameObject.Find("Canvas/Particles");
        particles.SetActive(false);
        
        UIManager.instance.LockScreen(1.3f);

        showBoxBtn = transform.Find("btn_up").GetComponent<Button>();
        showBoxBtn.onClick.AddListener(OnShowBoxBtn);
        showBoxBtn.gameObject.SetActive(false);

        animator.SetTrigger("showAll");
        ScheduleManager.Schedule(() =>
        {
            AudioManager.Instance.PlayBgMusic(Resources.Load<AudioClip>("Sounds/SoundEffects/Flying"), true);
            AudioManager.Instance.PlaySoundEffect("Sounds/VoiceOver/DIY_1_");
            AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
        }, 0);
        
        // These handlers are added to the plugin's events and removed in OnDestroy.
        PluginManager.Instance.OnAdsRemoveHandler += OnCloseVideo;
        PluginManager.Instance.OnAdsShowHandler += OnAdsShow;
    }

    void OnDestroy()
    {
        PluginManager.Instance.OnAdsRemoveHandler -= OnCloseVideo;
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShow;
    }

    /// <summary>
    /// Only the video ad type restarts the looping background music; other ad types are ignored.
    /// </summary>
    public void OnCloseVideo(AdType adType)
    {
        if(adType == AdType.kADTypeVideo )
        {
            AudioManager.Instance.PlayBgMusic(Resources.Load<AudioClip>("Sounds/SoundEffects/Flying"), true);
        }
    }
    
    /// <summary>
    /// Audio is silenced only for video ads, and OnCloseVideo restores the music when such an ad is
    /// removed.
    /// </summary>
    public void OnAdsShow(AdType adType)
    {
        if (adType == AdType.kADTypeVideo)
        {
            AudioManager.Instance.StopBgMusic();
            AudioManager.Instance.StopAllMusic();
        }
    }

    /// <summary>
    /// This and the next three handlers differ only in the item type they store, and it must be
    /// stored before InitDiyItems, because GetIconSprite reads it to choose the icon folder.
    /// </summary>
    void OnEyeShadowBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Click");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
        Debug.Log("Clicked OnEyeShadowBtn");
        GameData.instance.itemType = ItemType.eDiyEyeShadow;

        firstItemsView.gameObject.SetActive(false);
        secondItemsView.gameObject.SetActive(true);
        InitDiyItems();
        animator.SetTrigger("hide");
        secondItemsAnimator.SetTrigger("show");
        ScheduleManager.Schedule(() =>
        {
            ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>());
        }, ConstDefine.SCROLL_DELAY_TIME);

    }

    void OnRougeBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Click");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
        Debug.Log("Clicked OnRougeBtn");
        GameData.instance.itemType = ItemType.eDiyRouge;
        
        firstItemsView.gameObject.SetActive(false);
        secondItemsView.gameObject.SetActive(true);
        InitDiyItems();
        animator.SetTrigger("hide");
        secondItemsAnimator.SetTrigger("show");
        ScheduleManager.Schedule(() =>
        {
            ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>());
        }, ConstDefine.SCROLL_DELAY_TIME);
    }

    void OnHeadWearBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Click");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
        Debug.Log("Clicked OnHeadWearBtn");
        GameData.instance.itemType = ItemType.eDiyHeadWear;
        
        firstItemsView.gameObject.SetActive(false);
        secondItemsView.gameObject.SetActive(true);
        InitDiyItems();
        animator.SetTrigger("hide");
        secondItemsAnimator.SetTrigger("show");
        ScheduleManager.Schedule(() =>
        {
            ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>());
        }, ConstDefine.SCROLL_DELAY_TIME);
    }

    void OnBlusherBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Click");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
        Debug.Log("Clicked OnBlusherBtn");
        GameData.instance.itemType = ItemType.eDiyBlusher;
        
        firstItemsView.gameObject.SetActive(false);
        secondItemsView.gameObject.SetActive(true);
        InitDiyItems();
        animator.SetTrigger("hide");
        secondItemsAnimator.SetTrigger("show");
        ScheduleManager.Schedule(() =>
        {
            ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(), itemsParent.GetComponent<RectTransform>());
        }, ConstDefine.SCROLL_DELAY_TIME);
    }

    /// <summary>
    /// Both animators get the same trigger, so the first row and the second row hide or show
    /// together.
    /// </summary>
    void OnHideBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2");
        UIManager.instance.LockScreen(ConstDefine.LOCK_SCREEN_TIME_SHOW_HIDE);
        if (show)
        {
            animator.SetTrigger("hide");
            secondItemsAnimator.SetTrigger("hide");
            show = false;
            AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_close");
            hideBtn.gameObject.SetActive(false);
            showBtn.gameObject.SetActive(true);
        }
        else
        {
            animator.SetTrigger("show");
            secondItemsAnimator.SetTrigger("show");
            AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
            show = true;
            hideBtn.gameObject.SetActive(true);
            showBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// TakePhoto calls this after showing the panels again, so the flag and the visible toggle
    /// button match the shown state.
    /// </summary>
    void RestoreShowAndHideBtns()
    {
        show = true;
        showBtn.gameObject.SetActive(false);
        hideBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the first row again and deactivates the second row without triggering its animator,
    /// and leaves show unchanged.
    /// </summary>
    void OnReturnBtn()
    {
        UIManager.instance.LockScreen(ConstDefine.LOCK_SCREEN_TIME_SHOW_HIDE);
        animator.SetTrigger("show");
        firstItemsView.gameObject.SetActive(true);
        secondItemsView.gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
    }

    void OnInEffectBtn()
    {
        Debug.Log("OnInEffectBtn");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2");
        UIManager.OpenTakingPhotoOfBuildinEffects();
    }

    void OnPhotoDecorationBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2");
        Debug.Log("OnPhotoDecoretionBtn");
        UIManager.OpenPhotoDecorationScene();
    }

    void OnTakingPhotoBtn()
    {
        Debug.Log("OnTakingPhotoBtn");
        StartCoroutine(TakePhoto());
    }
    
    /// <summary>
    /// Builds the path "UI/diy/DiyItemIcons/&lt;Folder&gt;/&lt;first&gt;-&lt;second&gt;"; for
    /// example, a blusher with indices 2 and 3 gives "UI/diy/DiyItemIcons/BlusherIcons/2-3". It
    /// returns null for any other item type, and also when Resources.Load finds nothing at the
    /// path, which InitDiyItems takes as the end of a group.
    /// </summary>
    Sprite GetIconSprite(int firstIdx, int secondIdx)
    {
        var path = "UI/diy/DiyItemIcons/";
        switch (GameData.instance.itemType)
        {
            case ItemType.eDiyBlusher:
                path += "BlusherIcons/" + firstIdx + "-" + secondIdx;
                break;
            case ItemType.eDiyEyeShadow:
                path += "EyeShadowIcons/" + firstIdx + "-" + secondIdx;
                break;
            case ItemType.eDiyHeadWear:
                path += "HeadWearIcons/" + firstIdx + "-" + secondIdx;
                break;
            case ItemType.eDiyRouge:
                path += "RougeIcons/" + firstIdx + "-" + secondIdx;
                break;
            default:
                path = string.Empty;
                break;
        }

        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// Rebuilds the list so that item "0", which has no icon, always comes first, followed by one
    /// item per icon found, named "1", "2" and so on in order.
    /// </summary>
    void InitDiyItems()
    {
        UIManager.DestroyChildren(itemsParent);
        GameObject itemGo = null;
        itemGo = GameObject.Instantiate(scrollItem.gameObject);
        Transform item = itemGo.transform;
        item.SetParent(itemsParent);
        item.localScale = Vector3.one;
        itemGo.name = "0";
        itemGo.SetActive(true);
        var itemClickHandle = itemGo.transform.GetComponent<ScrollRectItemClickHandle>();
        if (itemClickHandle == null)
        {
            itemClickHandle = itemGo.AddComponent<ScrollRectItemClickHandle>();
        }

        itemClickHandle.onClickItem = OnClickItem;
        itemClickHandle.InitLock(GameData.instance.itemType, 0);

        // iconIdx is the group, firstIdx is the position inside the group, and lastIdx is the next
        // item's name, which also counts the items made so far.
        int iconIdx = 1;
        int firstIdx = 1;
        int lastIdx = 1;
        while (true)
        {
            var iconSprite = GetIconSprite(iconIdx, firstIdx);
            if (iconSprite != null)
            {
                itemGo = GameObject.Instantiate(scrollItem.gameObject);
                item = itemGo.transform;
                item.SetParent(itemsParent);
                item.localScale = Vector3.one;
                itemGo.name = lastIdx.ToString();
                itemGo.SetActive(true);
                var icon = item.Find("Icon").GetComponentInChildren<Image>();
                icon.sprite = iconSprite;
                itemClickHandle = itemGo.transform.GetComponent<ScrollRectItemClickHandle>();
                if (itemClickHandle == null)
                {
                    itemClickHandle = itemGo.AddComponent<ScrollRectItemClickHandle>();
                }

                itemClickHandle.onClickItem = OnClickItem;
                itemClickHandle.InitLock(GameData.instance.itemType, lastIdx);
                firstIdx++;
                lastIdx++;
            }
            else
            {
                // A miss later in a group moves on to the next group, but a miss at position 1
                // ends the scan. For example, with icons 1-1, 1-2 and 2-1, the items are "1", "2"
                // and "3"; then 2-2 misses, 3-1 misses and the loop stops with lastIdx at 4.
                // Groups after a gap are never reached.
                if (firstIdx == 1 && iconSprite == null)
                {
                    break;
                }

                iconIdx++;
                firstIdx = 1;
            }
        }
        
        var gridLayout = itemsParent.GetComponent<GridLayoutGroup>();
        var itemsParentRect = itemsParent.GetComponent<RectTransform>();
        // lastIdx now equals the number of children, "0" included, so with 4 items, a 100-wide
        // cell and 10 spacing the content is 440 wide.
        var width = lastIdx * (gridLayout.cellSize.x + gridLayout.spacing.x);
        itemsParentRect.sizeDelta = new Vector2(width, gridLayout.cellSize.y);
        // With pivot and anchors both at left-middle, anchoredPosition.x sets where the content's
        // left edge sits.
        var pivot = new Vector2(0, 0.5f);
        itemsParentRect.pivot = pivot;
        itemsParentRect.anchorMin = pivot;
        itemsParentRect.anchorMax = pivot;
        
        var anchoredPos = itemsParentRect.anchoredPosition;
        // Offsets the content by the scroll rect's width minus the content width; for example, 300
        // - 440 = -140 moves the content so that its right edge lines up with a 300-wide area.
        anchoredPos.x = scrollRect.GetComponent<RectTransform>().rect.width - itemsParentRect.rect.width;
        itemsParentRect.anchoredPosition = anchoredPos;
    }

    /// <summary>
    /// GetWorldCorners gives the bottom-left corner at index 0 and the top-right at index 2, so
    /// only horizontal extent is compared, with 5 world units of slack on each side; vertical
    /// position is ignored.
    /// </summary>
    bool FullVisible(Transform subRect, Transform rect)
    {
        bool result = false;
        Vector3[] subCorners = new Vector3[4];
        Vector3[] corners = new Vector3[4];
        subRect.GetComponent<RectTransform>().GetWorldCorners(subCorners);
        rect.GetComponent<RectTransform>().GetWorldCorners(corners);
        if (subCorners[0].x > corners[0].x - 5 && subCorners[2].x < corners[2].x + 5)
        {
            result = true;
        }

        return result;
    }

    void OnClickItem(Transform clickedItem)
    {
        Transform child = null;
        // Clears both particle children on every item before choosing the new one, so each item
        // must have ItemSelectedParticles and ItemClickParticles.
        int count = itemsParent.childCount;
        for (int i = 0; i < count; i++)
        {
            child = itemsParent.GetChild(i);
            child.Find("ItemSelectedParticles").gameObject.SetActive(false);
            child.Find("ItemClickParticles").gameObject.SetActive(false);
        }

        // Item names come from InitDiyItems and are integers, where "0" is the plain item; any
        // other name would make int.Parse throw.
        int itemIdx = int.Parse(clickedItem.name);
        if (FullVisible(clickedItem, scrollRect) && IapManager.instance.CheckRights(GameData.instance.itemType, itemIdx))
        {
            selectedItem = clickedItem.GetComponent<RectTransform>();
            selectedItem.Find("ItemSelectedParticles").gameObject.SetActive(true);
            selectedItem.Find("ItemClickParticles").gameObject.SetActive(true);
            if (onClickItem != null)
            {
                onClickItem(clickedItem, GameData.instance.itemType, itemIdx);
                if (clickedItem.name == "0")
                {
                    isMakeUp = false;
                }
                else
                {
                    isMakeUp = true;
                }
                
            }

            if (!string.IsNullOrEmpty(lastPlayFile))
            {
                AudioManager.Instance.StopMusicByPath(lastPlayFile);
            }
            // The integer form of Random.Range excludes its upper bound, so the voice-over picks a
            // number from 2 to 12.
            int randomSoundIndex = Random.Range(2, 13);
            lastPlayFile = "Sounds/VoiceOver/DIY_" + randomSoundIndex + "_";
            AudioManager.Instance.PlayMusic(lastPlayFile, 1f, false, false);

            if (clickedItem.name == "0")
            {
                // Turning the object off and then on restarts it even if it is already active.
                particles.SetActive(false);
                particles.SetActive(true);
                AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Click+泡泡音效");
            }
            else
            {
                AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/DIY_Click+粒子音效");
                ShowItemClickParticle();
            }
        }
        else
        {
            // A click that is rejected, whether from a partly hidden item or missing rights, only
            // sets the handler's clicked flag.
            var itemClickHandle = clickedItem.GetComponent<ScrollRectItemClickHandle>();
            itemClickHandle.clicked = true;
        }
    }

    // Called each time an item was clicked
    void ShowItemClickParticle()
    {
        if (itemClickParticle == null)
        {
            itemClickParticle =
                GameObject.Instantiate(Resources.Load<GameObject>("Particles/ItemClickedParticle"));
            itemClickParticle.SetActive(false);
        }

        // The same off-then-on pair restarts the shared particle on every call.
        itemClickParticle.SetActive(false);
        itemClickParticle.SetActive(true);
    }

    /// <summary>
    /// v2 is the scroll rect's normalized position; a change of less than 0.01 since the last event
    /// counts as stopped, so the looping scroll sound is stopped instead of played.
    /// </summary>
    public void OnScrollRect(Vector2 v2)
    {
        if (Vector2.Distance(v2, lastPos) < 0.01f)
        {
            AudioManager.Instance.StopMusicByPath("Sounds/SoundEffects/Scroll 02");
        }
        else
        {
            AudioManager.Instance.PlayMusic("Sounds/SoundEffects/Scroll 02", 1f, true, false);
        }

        lastPos = v2;

        if (selectedItem != null)
        {
            if (FullVisible(selectedItem, scrollRect))
            {
                selectedItem.Find("ItemSelectedParticles").gameObject.SetActive(true);
            }
            else
            {
                selectedItem.Find("ItemSelectedParticles").gameObject.SetActive(false);
            }
        }

        Transform child = null;
        int count = itemsParent.childCount;
        // Only items that are fully visible keep their Toggle interactable, so partly hidden items
        // can't be clicked; every child must have a Toggle.
        for (int i = 0; i < count; i++)
        {
            child = itemsParent.GetChild(i);
            if (FullVisible(child, scrollRect))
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
    /// Moves both boxes 200 world units down before the showAll animation, then after 0.05 seconds
    /// makes them active and hides the button that reopens them.
    /// </summary>
    public void OnShowBoxBtn()
    {
        showAll = true;
        animator.SetTrigger("showAll");
        var box1 = transform.Find("box1");
        var box = transform.Find("box");
        var movePosition = box1.position;
        movePosition.y -= 200;
        box1.position = movePosition;
        movePosition = box.position;
        movePosition.y -= 200;
        box.position = movePosition;
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
        
        ScheduleManager.Schedule(() =>
        {
            box1.gameObject.SetActive(true);
            box.gameObject.SetActive(true);
            showBoxBtn.gameObject.SetActive(false);
        }, 0.05f);
    }

    /// <summary>
    /// Plays hideAll and keeps both boxes active. It shows the reopen button after 0.5 seconds and
    /// resets the scroll once the scroll delay has passed.
    /// </summary>
    public void OnHideBoxBtn()
    {
        showAll = false;
        UIManager.instance.LockScreen(1f);
        animator.SetTrigger("hideAll");
        var box1 = transform.Find("box1");
        var box = transform.Find("box");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_close");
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
    /// Runs the whole photo sequence as a coroutine; the screen lock of 6.5 seconds matches the
    /// waits below (3.5 countdown + 0.5 flash + 2.5 photo animation), so changing any wait should
    /// keep the lock at least as long as their sum.
    /// </summary>
    IEnumerator TakePhoto()
    {
        UIManager.instance.LockScreen(ConstDefine.LOCK_SCREEN_TIME_TAKE_PHOTO);
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2");
        var animTransform = transform.Find("CountDownCommon");
        animTransform.gameObject.SetActive(true);
        AudioManager.Instance.PlayMusic("Sounds/SoundEffects/Countdown_ok", 1f, false, false);
        // The panels are hidden for the countdown and shown again with takePhoto before the
        // capture.
        animator.SetTrigger("hideAll");
        secondItemsAnimator.SetTrigger("hide");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_close");
        var photoAnimTime = 2.5f;
        // Countdown portion is 6 seconds minus photoAnimTime, e.g. 6 - 2.5 = 3.5 seconds; with the
        // 0.5-second flash and the later wait of photoAnimTime the sequence takes 6.5.
        yield return new WaitForSeconds(6 - photoAnimTime);
        animTransform.gameObject.SetActive(false);
        AudioManager.Instance.StopMusicByPath("Sounds/SoundEffects/Countdown_ok");
        var photo = transform.Find("PhotoBox");
        photo.gameObject.SetActive(true);
        animator.SetTrigger("showAll");
        animator.SetTrigger("takePhoto");
        secondItemsAnimator.SetTrigger("show");
        RestoreShowAndHideBtns();
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/button_camera");
        captureShot.SetActive(true);
        
        yield return new WaitForSeconds(0.5f);
        captureShot.SetActive(false);
        
        // The canvas tagged "Canvas" has its planeDistance set to 10000 only for the capture and
        // then gets its old value back. The wait for end of frame is needed because ReadPixels
        // reads the finished frame.
        Canvas canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        float planeDistance = canvas.planeDistance;
        canvas.planeDistance = 10000;
        yield return new WaitForEndOfFrame();
        Texture2D texture = Capture();
        canvas.planeDistance = planeDistance;
        // The last photo's texture and sprite give way to this one's.
        Destroy(GameData.instance.capturedTexture);
        GameData.instance.capturedTexture = texture;
        var rect = new Rect(0, 0, texture.width, texture.height);
        Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
        var image = photo.GetComponent<Image>();
        // The previous override sprite is destroyed before the new one replaces it.
        Destroy(image.overrideSprite);
        image.overrideSprite = sprite;

        // The JPG is encoded at quality 90 out of 100.
        byte[] bytes = texture.EncodeToJPG(90);

        //save in local to be unity photo view from storage
        string savedPath = SaveToLocal(bytes);
        Debug.Log("Write to " + savedPath);

        yield return new WaitForSeconds(photoAnimTime);
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open");
        // The popup goes under the nearest Canvas found among this object and its parents.
        UIManager.ShowDiyPopUp(GetComponentInParent<Canvas>().transform);
    }

    /// <summary>
    /// Copies the current render target, starting at its bottom-left, into an RGB texture without
    /// mipmaps, so it must be called after the frame has finished rendering. The height is one
    /// pixel less than the screen, so 1920x1080 gives 1920x1079. Apply uploads the pixels to the
    /// texture.
    /// </summary>
    Texture2D Capture()
    {
        int width = Screen.width;
        int height = Screen.height - 1;

        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        Rect rect = new Rect(0, 0, width, height);
        screenShot.ReadPixels(rect, 0, 0, false);
        screenShot.Apply();

        return screenShot;
    }

    /// <summary>
    /// Returns null for null or empty data; otherwise File.WriteAllBytes replaces any file at that
    /// path, and IO exceptions reach the calling coroutine.
    /// </summary>
    private string SaveToLocal(byte[] bytes)
    {
        if (bytes != null && bytes.Length > 0)
        {
            string filePath = GameData.instance.getPhotoSavePath();
            System.IO.File.WriteAllBytes(filePath, bytes);
            return filePath;

        }
        return null;
    }

    /// <summary>
    /// Does nothing unless a non-plain item was accepted. It stops the beep loop that UrgeUserFace
    /// started and sends the face frame out.
    /// </summary>
    public void RecognisedFace()
    {
        if (isMakeUp)
        {
            ShowItemClickParticle();
            AudioManager.Instance.StopMusicByPath("Sounds/SoundEffects/electronic-warning-signal-with-pulsing-low-beep");
            AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Magic Wand_mp3");
            faceFrameAnimator.SetTrigger("out");
        }
    }

    /// <summary>
    /// Starts the looping beep and brings the face frame in, but only while a non-plain item is
    /// applied.
    /// </summary>
    public void UrgeUserFace()
    {
        if (isMakeUp)
        {
            AudioManager.Instance.PlayMusic("Sounds/SoundEffects/electronic-warning-signal-with-pulsing-low-beep", 1f, true, false);
            faceFrameAnimator.SetTrigger("in");
            faceFrame.gameObject.SetActive(true);
        }
    }
}
