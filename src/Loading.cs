/*
 * Shows an additive loading scene that loads the scene named in nextScene, holds its activation
 * for loadingTime seconds, then unloads itself and unlocks the screen. The caller must set
 * nextScene before this scene starts, or Start begins no load and only the elapsed-time text
 * updates.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    public static string nextScene = string.Empty;
    public static float loadingTime = ConstDefine.LOADING_TIME;
    private AsyncOperation loadSceneOp;

    public static Action loadingCallback;

    // 遊戲載入提示文字.
    public Text loadingTips;
    private string originText = string.Empty;

    private float elapsedTime;

    private void Awake()
    {
        AudioManager.Instance.PlayBgMusic(Resources.Load<AudioClip>("Sounds/SoundEffects/Flying"), true);
        // The original text is kept as a format string, so Update can fill {0} with the elapsed
        // seconds each frame.
        originText = loadingTips.text;
    }

    // Use this for initialization
    void Start ()
    {
        // 有目標場景再代入.
        if (!string.IsNullOrEmpty(nextScene))
        {
            // Only this coroutine activates the target scene.
            StartCoroutine(LoadingEnd());
        }
    }

    IEnumerator LoadingEnd()
    {
        // 開始載入目標場景.
        loadSceneOp = SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);

        // 關閉場景顯示.
        loadSceneOp.allowSceneActivation = false;

        // 等待一定秒數後.
        yield return new WaitForSeconds(loadingTime);

        // 開啟場景顯示.
        loadSceneOp.allowSceneActivation = true;

        // 等待一個frame.
        yield return 0;

        // 卸載載入場景.
        SceneManager.UnloadScene("Loading");

        // Clearing the name means a later Loading scene with no new target starts no load.
        nextScene = string.Empty;

        UIManager.instance.UnlockScreen();
    }

    // Update is called once per frame
    void Update()
    {
        elapsedTime += Time.deltaTime;
        loadingTips.text = string.Format(originText, elapsedTime);
    }
}
