/*
 * Wires the child buttons btn_home and btn_shop to handlers that each play the same click sound,
 * then open the home scene or show the shopping UI under parentTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeAndShopBtnDeal : MonoBehaviour
{

    Button homeBtn;
    Button shopBtn;
    public Transform parentTransform;

    // Use this for initialization
    void Awake()
    {
        // Both children must exist, or Find returns null and this line throws.
        homeBtn = this.transform.Find("btn_home").GetComponent<Button>();
        shopBtn = this.transform.Find("btn_shop").GetComponent<Button>();

        homeBtn.onClick.AddListener(OnHomeBtn);
        shopBtn.onClick.AddListener(OnShopBtn);
    }

    void OnHomeBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        UIManager.OpenHomeScene(0.5f, false, false);
    }

    void OnShopBtn()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1f, 0f);
        UIManager.ShowShoppingUI(parentTransform);
    }
}
