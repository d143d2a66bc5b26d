/*
 * Acts as a lazily created singleton that loads scenes after a delay and spawns store and popup
 * prefabs under a given canvas. It also blocks or restores UI input by toggling the current
 * scene's EventSystem. The static helpers all go through instance, so callers need no UIManager
 * placed in the scene. Scenes load either directly or through the Loading scene, which receives
 * the target name in Loading.nextScene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;

public class UIManager : MonoBehaviour
{

	private AsyncOperation loadSceneOp = null;
    private static GameObject shoppingPrefab = null;
    private static GameObject popupPrefab = null;
    private bool isAwakeInit = true;

	/// <summary>
	/// When none exists, one is created on first access. AddComponent runs Awake at once, so the
	/// new object is also kept across scene loads and stored in _instance.
	/// </summary>
	public static UIManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject().AddComponent<UIManager>();
                _instance.name = "UIManager";
                _instance.isAwakeInit = false;
			}
			return _instance;
		}
	}

    private void Awake()
    {
        if(isAwakeInit)
        {
            GameObject.DontDestroyOnLoad(this.gameObject);
            _instance = this;
        }
    }

	// ------------------------------------------------------------- Transition 过渡系统

	/// <summary>
	/// 跳转界面
	/// </summary>
	/// <param name="sceneName">要打开的场景名称</param>
	/// <param name="delayTime">延时多久</param>
	/// <param name="syncOpen">设定为true时为同步加载//  false为异步加载 </param>
	private void OpenScene(string sceneName, float delayTime = 0f, bool syncOpen = false)
	{
		// The coroutine runs on this object, which is kept across loads, so it keeps running after
		// the calling scene is unloaded.
		StartCoroutine(OpenSceneCoroutine(sceneName, delayTime, syncOpen));
	}

    /// <summary>
    /// 打开场景协程
    /// </summary>
    /// <param name="sceneName">场景名称</param>
    /// <param name="delayTime">延时时间</param>
    /// <param name="syncOpen">true 同步  false 异步</param>
    /// <returns></returns>
	private IEnumerator OpenSceneCoroutine(string sceneName, float delayTime,  bool syncOpen = false)
	{
		if (string.IsNullOrEmpty(sceneName))
		{
			yield return 0;
		}
		yield return new WaitForSeconds(delayTime);

        if(syncOpen)
        {
            SceneManager.LoadScene(sceneName);
            // Restores input in case an earlier LockScreen disabled it.
            UIManager.instance.UnlockScreen();
        }
        else
        {
            // The target name travels through a static field across the load; the callback only
            // clears it again.
            Loading.nextScene = sceneName;
            Loading.loadingCallback = delegate (){
                Loading.nextScene = string.Empty;
            };
            SceneManager.LoadScene("Loading");
            yield return 0;
        }
    }

    // ---------------------------------------------------------------------- Scene UI

    public static void OpenHomeScene(float delayTime = 0, bool syncOpen = false, bool playAnimation = false)
    {
        // Set statically before the load starts, so the value is already in place when Home runs.
        Home.playAnimation = playAnimation;
        instance.OpenScene("Home", delayTime, syncOpen);
    }

    public static void OpenPhotoDecorationScene(float delayTime = 0f, bool syncOpen = false)
    {
        instance.OpenScene("PhotoDecoration", delayTime, syncOpen);
    }

    public static void OpenTakingPhotoOfBuildinEffects(float delayTime = 0f, bool syncOpen = false)
    {
        instance.OpenScene("BuildInEffectScene", delayTime, syncOpen);
    }

    public static void OpenTakingPhotoOfDIY(float delayTime = 0f, bool syncOpen = false)
    {
        instance.OpenScene("DIYEffectScene", delayTime, syncOpen);
    }

    public static void ShowShoppingUI(Transform canvas)
    {
        if (canvas != null)
        {
            // Loaded from Resources once and cached in a static field; later calls only
            // instantiate.
            if (shoppingPrefab == null)
            {
                shoppingPrefab = Resources.Load<GameObject>("Prefabs/Store");
            }
            GameObject obj = GameObject.Instantiate(shoppingPrefab);
            obj.transform.SetParent(canvas);
            // SetParent keeps world scale by default, so the scale is reset to match the canvas.
            obj.transform.localScale = Vector3.one;
            ShoppingUI shoppingUI = obj.GetComponent<ShoppingUI>();
            // Adds a ShoppingUI only when the prefab lacks one, so the copy carries one in either
            // case.
            if (shoppingUI == null)
            {
                obj.AddComponent<ShoppingUI>();
            }
        }
    }

    private static void ShowPopUp(Transform canvas, PopupType type)
    {
        if (canvas != null)
        {
            if (popupPrefab == null)
            {
                popupPrefab = Resources.Load<GameObject>("Prefabs/PopupCommon");
            }
            // Set before Instantiate because the copy's Awake runs inside that call, so the type
            // is already in place when startup code reads it.
            TakePhotoPopUp.type = type;
            GameObject obj = GameObject.Instantiate(popupPrefab);
            obj.transform.SetParent(canvas);
            obj.transform.localScale = Vector3.one;
            TakePhotoPopUp takePhotoPopUp = obj.GetComponent<TakePhotoPopUp>();
            if (takePhotoPopUp == null)
            {
                obj.AddComponent<TakePhotoPopUp>();
            }
        }
    }

    public static void ShowDiyPopUp(Transform canvas)
    {
        ShowPopUp(canvas, PopupType.eDiy);
    }

    public static void ShowBuildInPopUp(Transform canvas)
    {
        ShowPopUp(canvas, PopupType.eBuildIn);
    }

    // --------------------------------------------------------- Lock & Unlock

    public void LockScreen(float unlockTime = -1f)
    {
        // An unlockTime of zero or less leaves input blocked until UnlockScreen is called; a
        // positive value schedules the unlock that many seconds after the lock.
        StartCoroutine(LockScreenCoroutine(unlockTime));
    }

    public void UnlockScreen()
    {
        StartCoroutine(UnlockScreenCoroutine(0f));
    }

    public IEnumerator LockScreenCoroutine(float unlockTime)
    {
        yield return new WaitForSeconds(0.01f);
        // Found by object name on every call, so it is the EventSystem of whichever scene is
        // loaded now.
        GameObject go = GameObject.Find("EventSystem");
        EventSystem eventSystem = go.GetComponent<EventSystem>();
        eventSystem.enabled = false;

        if(unlockTime > 0)
        {
            StartCoroutine(UnlockScreenCoroutine(unlockTime));
        }
    }

    public IEnumerator UnlockScreenCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject go = GameObject.Find("EventSystem");
        EventSystem eventSystem = go.GetComponent<EventSystem>();
        eventSystem.enabled = false;
        eventSystem.enabled = true;
    }

    /// <summary>
    /// 销毁物体上所有子节点
    /// </summary>
    /// <param name="transform">父节点</param>
    public static void DestroyChildren(Transform transform)
    {
        Transform childTran = null;
        // The count is read once, and Destroy takes effect only at the end of the frame, so
        // childCount and the child indices stay fixed during the loop.
        for(int i = 0, length = transform.childCount; i < length; ++i)
        {
            childTran = transform.GetChild(i);
            GameObject.Destroy(childTran.gameObject);
        }
    }

    
	static UIManager _instance = null;
	
}
