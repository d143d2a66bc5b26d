using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pop-up shown after a photo: go home, decorate the photo, or close and reopen the camera.
/// </summary>
public class TakePhotoPopUp : MonoBehaviour
{
    // Set by UIManager before the pop-up is instantiated.
    public static PopupType type;

    private PopupType popupType;
    private Button homeBtn;
    private Button goBtn;
    private Button closeBtn;

    void Awake()
    {
        popupType = type;
    }

    void Start()
    {
        homeBtn = transform.Find("PopupBox/BtnHome").GetComponent<Button>();
        goBtn = transform.Find("PopupBox/BtnGo").GetComponent<Button>();
        closeBtn = transform.Find("PopupBox/BtnClose").GetComponent<Button>();

        homeBtn.onClick.AddListener(OnHomeBtn);
        goBtn.onClick.AddListener(OnGoBtn);
        closeBtn.onClick.AddListener(OnCloseBtn);
    }

    private void OnHomeBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        UIManager.OpenHomeScene(0.5f);
    }

    private void OnGoBtn()
    {
        // Decoration shows GameData.instance.capturedTexture, set by the camera screen.
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        UIManager.OpenPhotoDecorationScene(0.5f);
    }

    private void OnCloseBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        Destroy(gameObject);
        if (popupType == PopupType.eBuildIn)
        {
            UIManager.OpenTakingPhotoOfBuildinEffects(0.5f);
        }
        else
        {
            UIManager.OpenTakingPhotoOfDIY(0.5f);
        }
    }
}
