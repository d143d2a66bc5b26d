/*
 * Wires the popup's two buttons in Start: each plays the same click sound, then asks UIManager to
 * load a scene after half a second, either Home or the built-in effects photo scene.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 跳转界面弹窗（分享小窍门和全息相机图标弹窗）
/// </summary>
public class PDPopUpUI : MonoBehaviour
{

    private Button homeBtn;
    private Button goBtn;

	// Use this for initialization
	void Start ()
    {
        homeBtn = transform.Find("PopupBox/BtnHome").GetComponent<Button>();
        goBtn = transform.Find("PopupBox/BtnGo").GetComponent<Button>();

        homeBtn.onClick.AddListener(OnHomeBtn);
        goBtn.onClick.AddListener(OnGoBtn);
    }

    private void OnHomeBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        UIManager.OpenHomeScene(0.5f);
    }

    private void OnGoBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        UIManager.OpenTakingPhotoOfBuildinEffects(0.5f);
    }

}
