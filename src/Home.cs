/*
 * Runs the home screen. It wires up the buttons, plays a timed intro of model animation, sounds
 * and particles through ScheduleManager, and fetches and unzips a large data file in the
 * background. Awake finds its children by path and schedules the intro. Start launches the
 * download coroutine; Update reads its WWW handle to fill the progress bar, and delayed callbacks
 * read it to decide whether to show the download canvas. The two mode buttons store their target
 * in goScene and request a runtime permission, and onPermissionGranted then opens that scene.
 * Escape opens a quit confirmation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class Home : MonoBehaviour, IPermissionInterface
{
    private Button filterBtn;
    private Button photoDecorationBtn;
    private Button shoppingBtn;
    private Button rateUsBtn;

    private Transform rateUsPanel;
    private Animator rateUsAnim;
    private Button closeRateUsBtn;
    private Button closeNetworkBtn;
    private Button okRateUsBtn;
    private Transform quitGamePanel;
    private Button closeQuitGameBtn;
    private Button okQuitGameBtn;

    private Animator photoBtnAnim;
    private Animator diyBtnAnim;

    private Animator modelAnimator;

    private Transform home;
    private Button privacyPolicyButton;

    /// <summary>
    /// Static, so it survives scene reloads: the ShowAd call in Start is skipped on the first visit
    /// and made on every later one.
    /// </summary>
    private static bool firstIn = true;

    /// <summary>
    /// When false, Awake jumps straight to the end of the intro.
    /// </summary>
    public static bool playAnimation = true;

    public float homeAniTime = 7.5f;
    public float particleTime1 = 2f;
    public float particleTime2 = 4f;
    public float voiceOverTime = 9;
    public float btnsAniTime = 11f;

    private Button returnToEndBtn;
    /// <summary>
    /// Cleared by the particle step at homeAniTime + 1; after that, OnEndAnimation does nothing.
    /// </summary>
    private bool canEndAnimation = true;
    private Transform popupCanvas;

    public GameObject downloadCanvas;
    public GameObject progressObj;
    public Scrollbar progressbar;
    public GameObject noInternetDialog;

    void Awake()
    {
        // Each of these child paths must exist under this object; a missing one makes GetComponent
        // fail and stops the rest of Awake.
        filterBtn = transform.Find("home/FilterBtnAnim/btn_special effects").GetComponent<Button>();
        photoDecorationBtn = transform.Find("home/PhotoDecorationBtnAnim/btn_photo_album").GetComponent<Button>();
        shoppingBtn = transform.Find("home/ShopBtn").GetComponent<Button>();
        rateUsBtn = transform.Find("home/BtnRateUs").GetComponent<Button>();
        closeRateUsBtn = transform.Find("popupCanvas/RateUsView/BtnClose").GetComponent<Button>();
        closeNetworkBtn = transform.Find("downloadCanvas/NoNetworkView/BtnClose").GetComponent<Button>();
        okRateUsBtn = transform.Find("popupCanvas/RateUsView/BtnOk").GetComponent<Button>();
        closeQuitGameBtn = transform.Find("popupCanvas/QuitGameView/BtnClose").GetComponent<Button>();
        okQuitGameBtn = transform.Find("popupCanvas/QuitGameView/BtnOk").GetComponent<Button>();
        rateUsPanel = transform.Find("popupCanvas/RateUsView");
        rateUsPanel.gameObject.SetActive(false);
        rateUsAnim = rateUsPanel.GetComponent<Animator>();
        quitGamePanel = transform.Find("popupCanvas/QuitGameView");
        popupCanvas = transform.Find("popupCanvas");
        privacyPolicyButton = transform.Find("home/BtnP").GetComponent<Button>();

        filterBtn.onClick.AddListener(OnFilterBtn);
        photoDecorationBtn.onClick.AddListener(OnPhotoDecorationBtn);
        shoppingBtn.onClick.AddListener(OnShoppingBtn);
        rateUsBtn.onClick.AddListener(OnRateUsBtn);
        closeRateUsBtn.onClick.AddListener(OnCloseRateUsPanelBtn);
        closeNetworkBtn.onClick.AddListener(OnCloseNetworkPanelBtn);
        okRateUsBtn.onClick.AddListener(OnOkRateUsPanelBtn);
        closeQuitGameBtn.onClick.AddListener(OnCloseQuitGamePanelBtn);
        okQuitGameBtn.onClick.AddListener(OnOkQuitGamePanelBtn);

        photoBtnAnim = transform.Find("home/PhotoDecorationBtnAnim/btn_photo_album").GetComponent<Animator>();
        diyBtnAnim = transform.Find("home/FilterBtnAnim/btn_special effects").GetComponent<Animator>();

        home = transform.Find("home");
        modelAnimator = transform.Find("model").GetComponent<Animator>();
        // The buttons stay hidden for homeAniTime while the model plays its home animation.
        home.gameObject.SetActive(false);
        modelAnimator.SetTrigger("home");

        returnToEndBtn = transform.Find("ReturnToEndBtn").GetComponent<Button>();
        returnToEndBtn.onClick.AddListener(OnEndAnimation);

        privacyPolicyButton.onClick.AddListener(onPrivacyPolicyBtn);

        // The timed intro steps below are all dropped through ScheduleManager.UnScheduleAll if
        // OnEndAnimation skips the intro.
        ScheduleManager.Schedule(() => {
            home.gameObject.SetActive(true);
        }, homeAniTime, false, 1);

        ScheduleManager.Schedule(() => {
            GameObject particle = Resources.Load<GameObject>("Particles/LogocollisionParticle");
            Instantiate(particle);
            canEndAnimation = false;
        }, homeAniTime + 1, false, 1);
        ScheduleManager.Schedule(() => {
            AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Magic Spell");
        }, particleTime1, false, 1);
        ScheduleManager.Schedule(() => {
            AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Magic Spell");
        }, particleTime2, false, 1);
        ScheduleManager.Schedule(() => {
            AudioManager.Instance.PlaySoundEffect("Sounds/VoiceOver/VO_Home_logo");
        }, voiceOverTime, false, 1);
        ScheduleManager.Schedule(() => {
            Animator anim = home.GetComponent<Animator>();
            anim.SetTrigger("btns");
            AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/HomeShowPlayButton");
            returnToEndBtn.gameObject.SetActive(false);
        }, btnsAniTime, false, 1);
        // Two seconds after the buttons appear, the download canvas is shown only while a download
        // is under 90 percent progress. The ad calls follow, and the second one is made only when
        // CheckADRights returns false.
        ScheduleManager.Schedule(() => {
            if (downloadWWW != null && downloadWWW.progress < 0.9f) {
                progressObj.SetActive(true);
                downloadCanvas.SetActive(true);
            }
            PluginManager.Instance.adsPlugin.ShowAd(2722);
            if (!IapManager.instance.CheckADRights()){
                PluginManager.Instance.adsPlugin.ShowAd(2720);
                PluginManager.Instance.adsPlugin.SetPosition(2720, 167);
            }
        }, btnsAniTime + 2, false, 1);
            
        // Plays half a second before the button step at btnsAniTime, which plays the same clip
        // again.
        ScheduleManager.Schedule(() => {
            AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/HomeShowPlayButton");
        }, btnsAniTime - 0.5f, false, 1);

        var clip = Resources.Load<AudioClip>("Sounds/SoundEffects/Flying");
        AudioManager.Instance.PlayBgMusic(clip, true);

        // Runs after every schedule above has been set, so OnEndAnimation can cancel them all.
        if (!playAnimation)
        {
            OnEndAnimation();
        }
    }

    void Start()
    {
        // The download check runs on every entry to this scene, but it only fetches or unzips when
        // its files are missing or short.
        StartCoroutine(download());
        if (!firstIn)
        {
            PluginManager.Instance.adsPlugin.ShowAd(2722);
        }
        firstIn = false;
    }

    /// <summary>
    /// Only a complete lack of reachability returns false; a reachable network can still fail the
    /// request.
    /// </summary>
    public bool CheckNetWorkConnected()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Makes sure the archive is in persistentDataPath at full size and unzipped there. It
    /// downloads when the archive is missing or below the byte threshold, checks the size again,
    /// unzips when the extracted file is absent, and hides the download UI once that file exists.
    /// With no network, or an archive still too short, it shows the no-internet dialog instead.
    /// </summary>
    IEnumerator download()
    {
        string filename = "shape_predictor_68_face_landmarks.dat";
        string zipfilename = filename + ".zip";
        string unzipPath = Application.persistentDataPath + "/" + filename;
        string srcPath = "https://downloads.example/" + zipfilename;
        string destPath = Application.persistentDataPath + "/" + zipfilename;    
        Debug.Log("Extracting file from: " + srcPath);
        Debug.Log("Extracting to: " + destPath);

        bool needDownload = false;
        if(File.Exists(destPath)) {
            FileInfo fi = new FileInfo(destPath);
            Debug.Log("dest size: " + fi.Length);
            // An archive smaller than this byte count is fetched again.
            if(fi.Length < 72325849){
                needDownload = true;
            }
        } else {
            needDownload = true;
        }

        if (needDownload)
        {
            if (CheckNetWorkConnected())
            {
                // Keeps the screen awake during the download and restores the previous timeout
                // once the file is written.
                int oriSleepTimeout = Screen.sleepTimeout;
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                
                Debug.Log("Start: " + System.DateTime.Now);
                WWW www = new WWW(srcPath);
                // Kept in a field so Update can drive the progress bar and the scheduled callbacks
                // can check progress.
                downloadWWW = www;
                // Suspends the coroutine until the request finishes; the whole body is then
                // written in one call, replacing any shorter archive.
                yield return www;
                Debug.Log("src size: " + www.bytes.Length);
                if(!Directory.Exists(Path.GetDirectoryName(destPath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(destPath));
                Debug.Log("Midle: " + System.DateTime.Now);
                File.WriteAllBytes(destPath, www.bytes);
                if(File.Exists(destPath)) {
                    Debug.Log("copy success: " + destPath);
                } else {
                    Debug.Log("copy failure: " + destPath);
                }
                Debug.Log("End: " + System.DateTime.Now);

                Screen.sleepTimeout = oriSleepTimeout;
            }else{
                downloadCanvas.SetActive(true);
                noInternetDialog.SetActive(true);
            }
        }

        // The size is checked again after any download, so a failed or truncated fetch shows the
        // dialog instead of being unzipped.
        bool canUnzip = true;
        if(File.Exists(destPath)) {
            FileInfo fi = new FileInfo(destPath);
            Debug.Log("dest size: " + fi.Length);
            if(fi.Length < 72325849){
                canUnzip = false;
            }
        } else {
            canUnzip = false;
        }

        if(canUnzip){
            // Unzips only when the extracted file is missing, so later launches skip this step.
            if (!File.Exists(unzipPath))
            {
                Debug.Log("Unzip start");
                ZipUtil.Unzip(destPath, Application.persistentDataPath);
                Debug.Log("Unzip end");
            }
        }else{
            downloadCanvas.SetActive(true);
            noInternetDialog.SetActive(true);
        }

        // Hides the progress UI only when the extracted file is really present.
        if(File.Exists(unzipPath)){
            progressObj.SetActive(false);
            downloadCanvas.SetActive(false);
        }
    }

    public void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
    {

    }

    public void ExtractZipFile(byte[] data, string outFolder)
    {

    }

    private WWW downloadWWW;
    void Update()
    {
        // WWW progress runs from 0 to 1, the same range as a scrollbar's size, so the bar fills as
        // bytes arrive.
        if (downloadWWW != null)
            progressbar.size = downloadWWW.progress;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            showQuitDialog();
        }
    }

    /// <summary>
    /// Locks the screen, opens the effects capture view with the length of the voice-over from
    /// AudioHelper, then plays that clip and the click and triggers the button's pressed animation.
    /// </summary>
    void GoBuildInEffectScene(){
        Debug.Log("GoBuildInEffectScene");
        DlibFaceLandmarkDetectorProject.BuildInEffectScene.showCrosspromoAds = true;

        UIManager.instance.LockScreen(-1);
        UIManager.OpenTakingPhotoOfBuildinEffects(AudioHelper.GetAudioTime("Sounds/VoiceOver/VO_Home_1"));
        AudioManager.Instance.PlaySoundEffect("Sounds/VoiceOver/VO_Home_1");
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2");
        diyBtnAnim.SetTrigger("Pressed");
    }

    /// <summary>
    /// 1 selects the effects scene and 2 the decoration scene; onPermissionGranted does nothing for
    /// any other value.
    /// </summary>
    private int goScene;
    public void OnFilterBtn()
    {  
        goScene = 1;
        RuntimePermissionScript.getInstance().setGameObjectName("Canvas");
        // Both mode buttons make the same request, so only goScene tells the grant callback which
        // scene to open.
        RuntimePermissionScript.getInstance().requestRuntimePermissions(1, 4L);
    }

    void GoDecorationScene()
    {
        Decoration.showCrosspromoAds = true;
        UIManager.instance.LockScreen(-1);
        UIManager.OpenPhotoDecorationScene(AudioHelper.GetAudioTime("Sounds/VoiceOver/VO_Home_2"));
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2");
        AudioManager.Instance.PlaySoundEffect("Sounds/VoiceOver/VO_Home_2");
        photoBtnAnim.SetTrigger("Pressed");
        transform.Find("home/PhotoDecorationBtnAnim/Home_particle").gameObject.SetActive(true);
    }

    public void OnPhotoDecorationBtn()
    {
        goScene = 2;
        RuntimePermissionScript.getInstance().setGameObjectName("Canvas");
        RuntimePermissionScript.getInstance().requestRuntimePermissions(1, 4L);
    }

    public void OnShoppingBtn()
    {
        UIManager.ShowShoppingUI(popupCanvas);
    }

    /// <summary>
    /// Deactivating first restarts the panel, so its Animator starts over from its default state
    /// even if the panel is already showing.
    /// </summary>
    public void OnRateUsBtn()
    {
        rateUsPanel.gameObject.SetActive(false);
        rateUsPanel.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/shop_menu_open");
    }

    public void OnCloseRateUsPanelBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/shop_menu_close");
        // The panel is hidden 0.3 after the exit trigger, which leaves time for the exit
        // animation.
        rateUsAnim.SetTrigger("exit");
        ScheduleManager.Schedule(() => {
            rateUsPanel.gameObject.SetActive(false);
        }, 0.3f, false, 1);
    }

    public void OnCloseNetworkPanelBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/shop_menu_close");
        rateUsAnim.SetTrigger("exit");
        ScheduleManager.Schedule(() => {
            noInternetDialog.SetActive(false);
            // Closing the no-internet dialog quits the application.
            Application.Quit();
        }, 0.3f, false, 1);
    }

    public void OnOkRateUsPanelBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/shop_menu_close");
        rateUsAnim.SetTrigger("exit");
        ScheduleManager.Schedule(() => {
            rateUsPanel.gameObject.SetActive(false);
        }, 0.3f, false, 1);
        new RateToolScript().RateForID("YOUR_APP_STORE_ID", string.Empty);
    }

    /// <summary>
    /// Skips the intro. It cancels every pending scheduled step, triggers the model's end state,
    /// shows the buttons with their Animator disabled, and hides the skip button. Only the delayed
    /// download-progress check is scheduled again. Once canEndAnimation is false, none of this
    /// runs.
    /// </summary>
    private void OnEndAnimation()
    {
        if (canEndAnimation)
        {
            ScheduleManager.UnScheduleAll();
            AudioManager.Instance.PlaySoundEffect("Sounds/VoiceOver/VO_Home_logo");
            modelAnimator.SetTrigger("toEnd");
            home.gameObject.SetActive(true);
            home.GetComponent<Animator>().enabled = false;
            returnToEndBtn.gameObject.SetActive(false);
            ScheduleManager.Schedule(() => {
                if (downloadWWW != null && downloadWWW.progress < 0.9f) {
                    progressObj.SetActive(true);
                    downloadCanvas.SetActive(true);
                }
            }, 0.5f, false, 1);
        }
    }

    private void onPrivacyPolicyBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Click");
        Application.OpenURL("http://www.example-studio.example/privacy/");
    }

    private void showQuitDialog()
    {
        quitGamePanel.gameObject.SetActive(true);
    }

    private void OnCloseQuitGamePanelBtn()
    {
        quitGamePanel.gameObject.SetActive(false);
    }

    private void OnOkQuitGamePanelBtn()
    {
        quitGamePanel.gameObject.SetActive(false);
        PluginManager.Instance.QuitGame();
    }

    /// <summary>
    /// requestCode is not read; goScene alone decides which scene opens.
    /// </summary>
    public void onPermissionGranted(string requestCode)
    {
        Debug.Log("onPermissionGranted <--------");
        if (goScene == 1) {
            GoBuildInEffectScene();
        }else if (goScene == 2) {
            GoDecorationScene();
        }
    }

    public void onPermissionDenied(string requestCode)
    {
    }
}
