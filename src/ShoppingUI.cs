/*
 * Store popup. Awake wires the close, restore and two buy buttons to IapManager calls, locks input
 * for 2 s, clears DragAndScale.usefull and fires the animator's stay trigger after 2 s. Closing
 * plays out, locks input for the same 2 s, then sets DragAndScale.usefull again and destroys the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShoppingUI : MonoBehaviour
{
	Button closeBtn;
	Button restoreBtn;
	Button buy199Btn;
	Button buy099Btn;

	Animator animator;

	void Awake()
	{
		closeBtn = transform.Find ("StoreBbox/btn_close").GetComponent<Button> ();
		restoreBtn = transform.Find("StoreBbox/btn_restore").GetComponent<Button> ();
		buy199Btn = transform.Find ("StoreBbox/Box1/btn_1.99").GetComponent<Button> ();
		buy099Btn = transform.Find ("StoreBbox/Box2/btn_0.99").GetComponent<Button> ();

		closeBtn.onClick.AddListener (OnCloseBtn);
		restoreBtn.onClick.AddListener (OnRestoreBtn);
		buy199Btn.onClick.AddListener (OnBuy199Btn);
		buy099Btn.onClick.AddListener (OnBuy099Btn);

		animator = transform.GetComponent<Animator> ();
		// Stay fires after the same 2 s that input stays locked below.
		ScheduleManager.Schedule (()=>{
			animator.SetTrigger("stay");
		},2f);
		UIManager.instance.LockScreen (2f);
		DragAndScale.usefull = false;
		AudioManager.Instance.PlaySoundEffect ("Sounds/SoundEffects/shop_menu_open", 1);
	}

	void OnCloseBtn()
	{
		AudioManager.Instance.PlaySoundEffect ("Sounds/SoundEffects/shop_menu_close", 1);
		animator.SetTrigger("out");
		ScheduleManager.Schedule (()=>{
			DragAndScale.usefull = true;
			Destroy(gameObject);
		},2f);
		UIManager.instance.LockScreen (2f);
	}

	void OnRestoreBtn()
	{
		Debug.Log ("restore");
		IapManager.instance.Restore ();
	}

	/// <summary>
	/// Each buy button maps to one IapManager call; the log text is only the button's label.
	/// </summary>
	void OnBuy199Btn()
	{
		Debug.Log ("199");
		IapManager.instance.BuyAll ();
	}

	void OnBuy099Btn()
	{
		Debug.Log ("099");
		IapManager.instance.BuyItems ();
	}
}
