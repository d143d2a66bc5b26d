/*
 * Drives the photo decoration screen. Awake finds its buttons and panels by path and wires their
 * listeners. It also attaches ShareUI, PhotoAlbumUI and PDPopUpUI to panels and subscribes to the
 * plugin's image-save events, which OnDestroy removes. Each category button stores an ItemType in
 * GameData, rebuilds the scroll list from sprites under UI/PhotoDecoration and swaps the category
 * row for the item view. Clicking an item that is fully in view and passes IapManager.CheckRights
 * raises onClickItem with its type and zero-based index. The save button captures a screen region
 * to JPEG bytes, requests permission and shows the share panel.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Plugin_Ext;

public class PhotoDecoration: MonoBehaviour
{
	/// <summary>
	/// Category buttons; each opens the item view for one ItemType.
	/// </summary>
	Button particleDecoBtn;
	Button picFrameDecoBtn;
	Button picDecoBtn;
	Button textDecoBtn;

	Button photoSelectBtn;
	Button saveAndSharePhotoBtn;

	Button hideBtn;
	Button showBtn;

	/// <summary>
	/// Tracks whether the panels are shown; OnHideBtn flips it together with the two animators'
	/// triggers.
	/// </summary>
	bool show = true;

	Animator animator;
	Animator secondItemsAnimator;

	Transform firstItemsView;
	Transform secondItemsView;

	Button returnBtn;
	Transform scrollRect;
	Transform itemsParent;
	Transform scrollItem;

	/// <summary>
	/// Raised by OnClickItem with the clicked item, the current GameData.itemType and the index
	/// parsed from the item's name; if left null, clicks still select the item and play effects.
	/// </summary>
	public UnityAction<Transform,ItemType,int> onClickItem;

	/// <summary>
	/// Public and used in Awake without a lookup, so it has to be assigned before Awake runs or
	/// attaching ShareUI throws.
	/// </summary>
	public Transform shareAndSavePanel;
	Transform photoAlbumPanel;
	Transform popupPanel;

	GameObject clickedParticle;


	/// <summary>
	/// Last item that passed OnClickItem's checks; OnScrollRect shows its Particles only while it
	/// is fully in view.
	/// </summary>
	RectTransform selectedItem;

	void Awake()
	{
		// Static, so the DragRect child found here is the rect shared through DragAndScale.
		DragAndScale.dragRect = transform.Find ("DragRect").GetComponent<RectTransform> ();

		Transform popupCanvas = transform.parent.Find ("popupCanvas");
		gameObject.AddComponent<HomeAndShopBtnDeal> ().parentTransform = popupCanvas;


		particleDecoBtn = transform.Find("box1/GameObject/ParticleButton").GetComponent<Button>();
		picFrameDecoBtn = transform.Find("box1/GameObject/PhotoButton").GetComponent<Button>();
		picDecoBtn = transform.Find("box1/GameObject/PasterButton").GetComponent<Button>();
		textDecoBtn = transform.Find("box1/GameObject/CharacterButton").GetComponent<Button>();

		photoSelectBtn = transform.Find("box/btn_diy").GetComponent<Button>();
		saveAndSharePhotoBtn = transform.Find("box/downloadbutton").GetComponent<Button>();

		hideBtn = transform.Find("box/btn_down").GetComponent<Button>();
		showBtn = transform.Find("box/btn_up").GetComponent<Button>();

		particleDecoBtn.onClick.AddListener(OnParticleDecoBtn);
		picFrameDecoBtn.onClick.AddListener(OnPicFrameDecoBtn);
		picDecoBtn.onClick.AddListener(OnPicDecoBtn);
		textDecoBtn.onClick.AddListener(OnTextDecoBtn);
		photoSelectBtn.onClick.AddListener(OnPhotoAlbumBtn);
		saveAndSharePhotoBtn.onClick.AddListener(OnSaveAndSharePhotoBtn);

		hideBtn.onClick.AddListener(OnHideBtn);
		// Both buttons call the same toggle; only one of them is active at a time, starting with
		// the hide button.
		showBtn.onClick.AddListener(OnHideBtn);
		hideBtn.gameObject.SetActive (true);
		showBtn.gameObject.SetActive (false);

		animator = GetComponent<Animator>();
		secondItemsAnimator = transform.Find("DIYItemView").GetComponent<Animator>();

		firstItemsView = transform.Find("box1");
		secondItemsView = transform.Find("DIYItemView");

		secondItemsView.gameObject.SetActive(false);

		returnBtn = secondItemsView.Find("box1/btn_return").GetComponent<Button>();
		returnBtn.onClick.AddListener(OnReturnBtn);

		scrollRect = transform.Find("DIYItemView/box1/ScrollRect");

		ScrollRect sr= scrollRect.GetComponent<ScrollRect> ();
		sr.onValueChanged.AddListener (OnScrollRect);
		itemsParent = sr.content;
		// The Item child is only a template for InitItems to clone, so it stays inactive itself.
		scrollItem = scrollRect.Find("Item");
		scrollItem.gameObject.SetActive(false);


		photoAlbumPanel = transform.parent.Find ("popupCanvas/photo");
		shareAndSavePanel.gameObject.AddComponent<ShareUI> ();
		shareAndSavePanel.gameObject.SetActive (false);

		photoAlbumPanel.gameObject.AddComponent<PhotoAlbumUI> ();
		photoAlbumPanel.gameObject.SetActive (false);

		popupPanel = transform.Find ("PopupCommon");
		popupPanel.gameObject.AddComponent<PDPopUpUI> ();
		popupPanel.gameObject.SetActive (false);

		clickedParticle = transform.Find ("ItemClickedParticle").gameObject;

		AudioManager.Instance.PlayBgMusic (Resources.Load<AudioClip>("Sounds/SoundEffects/funny-loop"),true);

		AudioManager.Instance.PlaySoundEffect ("Sounds/VoiceOver/PE_1_", 1);

		// Blocks input for 1.3 seconds while the screen opens.
		UIManager.instance.LockScreen (1.3f);
		// These handlers are removed again in OnDestroy.
		PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
		PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
	}

	public GameObject guidePhotoSelect;

	void OnDestroy ()
	{
		
		PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
		PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
		// Drops the permission callback set by TakePhoto, whose closure refers to this screen.
		PluginManager.Instance.OnPermissionAction = null;
		RuntimePermissionScript.getInstance ().setGameObjectName (PluginManager.Instance.name);
	}

	void Start ()
	{
		List<string> photoList = GameData.instance.listAllPhoto ();
		// With no stored photos the popup is shown; toggling it off first makes its OnEnable run
		// again even if it was already active. With photos but no captured texture, the guide
		// shows until OnPhotoAlbumBtn stores PhotoSelectGuided = 1.
		if(photoList.Count == 0)
		{
			popupPanel.gameObject.SetActive (false);
			popupPanel.gameObject.SetActive (true);
		}else if (GameData.instance.capturedTexture == null) {
			
			if (PlayerPrefs.GetInt ("PhotoSelectGuided") != 1) {
				guidePhotoSelect.SetActive (true);
			}
		}
		RuntimePermissionScript.getInstance ().setGameObjectName (PluginManager.Instance.name);
	}

	/// <summary>
	/// Called by each category button right after InitItems repositions the content.
	/// </summary>
	void ScrollToLeft()
	{
		// Delayed so InitItems' layout settles before the scroll position is reset.
		ScheduleManager.Schedule (() => {
			ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(),
				itemsParent.GetComponent<RectTransform>());
		},ConstDefine.SCROLL_DELAY_TIME);
	}

	/// <summary>
	/// The four category handlers differ only in the ItemType stored; InitItems and GetIconSprite
	/// read that value, so it must be set before InitItems.
	/// </summary>
	void OnParticleDecoBtn()
	{
		GameData.instance.itemType = ItemType.eDecorationParticle;
		AudioManager.Instance.PlaySoundEffect ("Sounds/SoundEffects/Click", 1);
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open", 1);
		InitItems ();

		firstItemsView.gameObject.SetActive (false);
		secondItemsView.gameObject.SetActive (true);

		animator.SetTrigger ("hide");
		secondItemsAnimator.SetTrigger ("show");

		ScrollToLeft ();
	}


	void OnPicFrameDecoBtn()
	{
		GameData.instance.itemType = ItemType.eDecorationPhotoFrame;
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Click",1);
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open", 1);
		InitItems();
		firstItemsView.gameObject.SetActive(false);
		secondItemsView.gameObject.SetActive(true);
		animator.SetTrigger ("hide");
		secondItemsAnimator.SetTrigger ("show");

		ScrollToLeft ();
	}
		

	void OnPicDecoBtn()
	{
		GameData.instance.itemType = ItemType.eDecorationPaper;
		AudioManager.Instance.PlaySoundEffect ("Sounds/SoundEffects/Click", 1);
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open", 1);
		InitItems();
		firstItemsView.gameObject.SetActive(false);
		secondItemsView.gameObject.SetActive(true);
		animator.SetTrigger ("hide");
		secondItemsAnimator.SetTrigger ("show");

		ScrollToLeft ();
	}
		

	void OnTextDecoBtn()
	{
		GameData.instance.itemType = ItemType.eDecorationText;
		AudioManager.Instance.PlaySoundEffect ("Sounds/SoundEffects/Click", 1);
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open", 1);
		InitItems();
		firstItemsView.gameObject.SetActive(false);
		secondItemsView.gameObject.SetActive(true);
		animator.SetTrigger ("hide");
		secondItemsAnimator.SetTrigger ("show");

		ScrollToLeft ();
	}

	/// <summary>
	/// Marks the guide as seen, clears DragAndScale.usefull and opens the album after 0.1 s,
	/// toggling it off and on so its OnEnable runs again.
	/// </summary>
	void OnPhotoAlbumBtn()
	{
		guidePhotoSelect.SetActive (false);
		PlayerPrefs.SetInt ("PhotoSelectGuided", 1);
		DragAndScale.usefull = false;
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2",1);
		ScheduleManager.Schedule (() => {
			photoAlbumPanel.gameObject.SetActive(false);
			photoAlbumPanel.gameObject.SetActive (true);
		}, 0.1f);
	}

	/// <summary>
	/// The capture coroutine reads pixels at end of frame, so the share panel is hidden now and
	/// reopened 0.5 s later; the button stays disabled for 2 s so repeated taps cannot start
	/// overlapping captures.
	/// </summary>
	void OnSaveAndSharePhotoBtn()
	{
		DragAndScale.usefull = false;
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/button_camera",1f);

		StartCoroutine (TakePhoto ());
		shareAndSavePanel.gameObject.SetActive (false);
		saveAndSharePhotoBtn.interactable=false;
		ScheduleManager.Schedule (() => {
			shareAndSavePanel.gameObject.SetActive (true);
		}, 0.5f);
		ScheduleManager.Schedule (() => {
			saveAndSharePhotoBtn.interactable=true;
		}, 2f);
	}


	/// <summary>
	/// Toggles both animators between hide and show, locks input for the transition and swaps which
	/// of the two buttons is visible.
	/// </summary>
	void OnHideBtn()
	{
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1);
		UIManager.instance.LockScreen (ConstDefine.LOCK_SCREEN_TIME_SHOW_HIDE);
		if (show) {
			animator.SetTrigger ("hide");
			secondItemsAnimator.SetTrigger ("hide");

			show = false;
			AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_close",1f);
			hideBtn.gameObject.SetActive (false);
			showBtn.gameObject.SetActive (true);
		} else {
			animator.SetTrigger ("show");
			secondItemsAnimator.SetTrigger ("show");

			AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/pop_up_open",1f);
			show = true;

			hideBtn.gameObject.SetActive (true);
			showBtn.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Goes back to the category row; the item view is only deactivated, and its items are rebuilt
	/// by the next category click.
	/// </summary>
	void OnReturnBtn()
	{
		AudioManager.Instance.PlaySoundEffect("Sounds/SoundEffects/Button Click 2", 1);
		UIManager.instance.LockScreen (ConstDefine.LOCK_SCREEN_TIME_SHOW_HIDE);
		animator.SetTrigger ("show");
		firstItemsView.gameObject.SetActive (true);
		secondItemsView.gameObject.SetActive (false);
		AudioManager.Instance.PlaySoundEffect ("Sounds/SoundEffects/pop_up_open",1f);
	}

	/// <summary>
	/// Compares only the x of world corners 0 (bottom-left) and 2 (top-right), with 0.2 units of
	/// slack per side; for a reference spanning 0 to 10, a child spanning -0.1 to 10.1 passes and
	/// one spanning -0.3 to 5 fails. Vertical overflow is ignored.
	/// </summary>
	bool FullVisible(Transform subRect,Transform rect)
	{
		bool result = false;
		Vector3[] subRectCorners = new Vector3[4];
		Vector3[] refRectCorners = new Vector3[4];

		subRect.GetComponent<RectTransform> ().GetWorldCorners (subRectCorners);
		rect.GetComponent<RectTransform> ().GetWorldCorners (refRectCorners);
		

		if(subRectCorners[0].x>refRectCorners[0].x-0.2f && subRectCorners[2].x< refRectCorners[2].x+0.2f)
		{
			result = true;
		}
			

		return result;
	}


	/// <summary>
	/// Only for text items: Range(1,6) returns 1 to 5, so the voice-over plays on about one call in
	/// five.
	/// </summary>
	void PlayMusic()
	{
		if(GameData.instance.itemType == ItemType.eDecorationText)
		{
			int rand = UnityEngine.Random.Range(1,6);
			if (rand == 2)
			{
				AudioManager.Instance.PlaySoundEffect("Sounds/VoiceOver/PE_2_", 1);
			}
		}
	}

	/// <summary>
	/// Clears every item's Particles first, so at most one item's effect is on after a click.
	/// </summary>
	void OnClickItem(Transform clickedItem)
	{
		Transform tf = null;
		for (int i = 0, cnt = itemsParent.childCount; i < cnt; i++) {
			tf = itemsParent.GetChild (i);
			tf.Find ("Particles").gameObject.SetActive (false);
		}

		// An item partly scrolled out of view or without rights is not selected; instead its click
		// handler's clicked flag is set.
		if (FullVisible (clickedItem, scrollRect) &&
			IapManager.instance.CheckRights(GameData.instance.itemType,int.Parse(clickedItem.name)))
		{
			selectedItem = clickedItem.GetComponent<RectTransform>();

			AudioManager.Instance.PlaySoundEffect ("Sounds/SoundEffects/PE_select", 1);

			if(GameData.instance.itemType == ItemType.eDecorationText)
			{
				// Range(1,4) returns 1 to 3, a one-in-three chance; PlayMusic below rolls a second
				// time for the same voice-over.
				int rand = UnityEngine.Random.Range(1,4);
				if (rand == 2)
				{
					AudioManager.Instance.PlayMusic("Sounds/VoiceOver/PE_2_", 1,false,false);
				}
			}



			// Toggled off and then on so the effects restart even when already active.
			clickedParticle.SetActive (false);
			clickedParticle.SetActive (true);
			var ef = clickedItem.Find ("Particles").gameObject;
			ef.SetActive (false);
			ef.SetActive (true);

			PlayMusic ();

			if (onClickItem!=null) {
				// The name is the zero-based index given in InitItems, so int.Parse succeeds for
				// generated items.
				onClickItem(clickedItem,GameData.instance.itemType,int.Parse(clickedItem.name));
			}
		}else
		{
			ScrollRectItemClickHandle hd = clickedItem.GetComponent<ScrollRectItemClickHandle>();
			hd.clicked=true;
		}

	}


	/// <summary>
	/// Normalized scroll position from the previous OnScrollRect call.
	/// </summary>
	Vector2 lastPos = Vector2.zero;
	public void OnScrollRect(Vector2 v2)
	{
		// Movement of less than 0.05 in normalized x since the last call stops the looping scroll
		// sound; larger movement plays it.
		if (Mathf.Abs (lastPos.x - v2.x) < 0.05f) {
			AudioManager.Instance.StopMusicByPath ("Sounds/SoundEffects/Scroll 02");
			lastPos = Vector2.zero;
		}else
			AudioManager.Instance.PlayMusic("Sounds/SoundEffects/Scroll 02",1,true,false);

		
		lastPos = v2;
		// Keeps the selected item's effect hidden while it is partly scrolled out of view.
		if (selectedItem != null)
		{
			if(FullVisible(selectedItem,scrollRect))
			{
				selectedItem.Find("Particles").gameObject.SetActive(true);
			}else
			{
				selectedItem.Find("Particles").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Builds a name from the category prefix and a one-based index, so eDecorationPaper with 3
	/// gives Paster3, and returns the matching sprite or null; any other type leaves only the
	/// digits. All sprites in the folder are loaded on each call.
	/// </summary>
	Sprite GetIconSprite(int idx)
	{
		Sprite[] sps = Resources.LoadAll<Sprite>("UI/PhotoDecoration");
		Sprite sp = null;
		string spname=string.Empty;
		switch (GameData.instance.itemType) {
		case ItemType.eDecorationParticle:
			spname = "Particle";
			break;
		case ItemType.eDecorationPaper:
			spname = "Paster";
			break;
		case ItemType.eDecorationPhotoFrame:
			spname = "Photo";
			break;
		case ItemType.eDecorationText:
			spname = "Character";
			break;
		default:
			break;
		}
		spname += idx.ToString ();
		for (int i = 0; i < sps.Length; i++) {
			if (sps [i].name == spname) {
				sp = sps [i];
				break;
			}
		}
		return sp;
	}

	/// <summary>
	/// Destroys the old items and clones the template for each index from 1 upward, stopping at the
	/// first index without an icon sprite, so a gap in the numbering ends the list. Each clone is
	/// named with its index minus one, so sprite Paster1 becomes item 0.
	/// </summary>
	void InitItems()
	{
		UIManager.DestroyChildren (itemsParent);
		GameObject item = null;
		Transform tfItem = null;

		int i = 1;
		for(;true;i++)
		{
			Sprite sp = GetIconSprite (i);
			if (sp != null) {
				item = Instantiate (scrollItem.gameObject);
				tfItem = item.transform;
				tfItem.SetParent (itemsParent);
				tfItem.localScale = Vector3.one;

				item.name = (i-1).ToString ();
				item.SetActive (true);
				tfItem.Find ("Icon").GetComponentInChildren<Image> (true).sprite = sp;
				ScrollRectItemClickHandle hd = item.transform.GetComponent<ScrollRectItemClickHandle> ();
				if (hd == null) {
					hd = item.AddComponent<ScrollRectItemClickHandle> ();
				}

				hd.onClickItem = OnClickItem;
				hd.InitLock (GameData.instance.itemType, i - 1);
			} else
				break;
		}

		GridLayoutGroup gd = itemsParent.GetComponent<GridLayoutGroup> ();
		RectTransform itemsParentTf = itemsParent.GetComponent<RectTransform> ();
		// After the loop, i is one past the last item, so i-1 is the item count; 5 items with cell
		// width 100 and spacing 10 give a width of 550.
		itemsParentTf.sizeDelta = new Vector2((i-1)* (gd.cellSize.x+gd.spacing.x),gd.cellSize.y);
		Vector2 v2;
		v2.x = 0.0f;
		v2.y = 0.5f;
		// Pivot and both anchors sit at left-middle, so anchoredPosition.x is measured from the
		// viewport's left edge.
		itemsParentTf.pivot = v2;
		itemsParentTf.anchorMin = v2;
		itemsParentTf.anchorMax = v2;
		Vector3 pos1 = itemsParentTf.anchoredPosition;
		// Lines the content's right end up with the viewport's right end; a 400-wide viewport and
		// 550-wide content give x = -150.
		pos1.x = scrollRect.GetComponent<RectTransform> ().rect.width - itemsParentTf.rect.width;
		itemsParentTf.anchoredPosition = pos1;
	}




	/// <summary>
	/// Moves the tagged canvas to plane distance 10000 for the frame being read, and restores it
	/// after permission is requested.
	/// </summary>
	System.Collections.IEnumerator TakePhoto ()
	{
		Canvas canvas = GameObject.FindGameObjectWithTag ("Canvas").GetComponent<Canvas> ();
		float oriDist = canvas.planeDistance;
		canvas.planeDistance = 10000;
		// ReadPixels in Capture needs the frame fully rendered, hence the wait for end of frame.
		yield return new WaitForEndOfFrame ();

		Texture2D texture = Capture ();
		// Encodes at JPEG quality 90 and destroys the texture; the bytes stay in
		// GameData.shareImgBytes for ShareUI.
		byte[] bytes = texture.EncodeToJPG (90);
		Destroy (texture);
		GameData.shareImgBytes = bytes;

		// On grant the bytes go to the share plugin's SaveImage; a denial shows the failure dialog
		// only on Android and does nothing on other platforms.
		PluginManager.Instance.OnPermissionAction = (bool value, string code) => {
			
			if(value)
			{
				PluginManager.Instance.sharePlugin.SaveImage("CandyMirrorMakeover",bytes,bytes.Length);
			} else if (Application.platform == RuntimePlatform.Android)
			{
				OnImageSaveFailed ();
			}
		};
		PluginManager.Instance.RequestPermission ();

		canvas.planeDistance = oriDist;
	}

	/// <summary>
	/// Reads the screen area between the LeftBottom and RightTop objects as projected by the main
	/// camera. The bottom-left is clamped to 0 and the size is cut at the screen edge; bottom-left
	/// x 40 and top-right x 1100 on a 1080-wide screen give width 1040.
	/// </summary>
	Texture2D Capture()
	{
		GameObject leftBottom = GameObject.Find ("LeftBottom");
		GameObject rightTop = GameObject.Find ("RightTop");

		// Capture image.
		Vector3 bottomLeft = Camera.main.WorldToScreenPoint(leftBottom.transform.position);
		bottomLeft.x = bottomLeft.x<0?0:bottomLeft.x;
		bottomLeft.y = bottomLeft.y<0?0:bottomLeft.y;

		Vector3 topRight = Camera.main.WorldToScreenPoint (rightTop.transform.position);
		float width = topRight.x>Screen.width?Screen.width-bottomLeft.x:topRight.x - bottomLeft.x;
		float height = topRight.y>Screen.height? Screen.height-bottomLeft.y:topRight.y-bottomLeft.y;
		Debug.Log ("Ori: "+bottomLeft.x +", "+ bottomLeft.y+"width: "+ width + " height: "+height);
		Debug.Log ("Screen size: width "+Screen.width +" hegiht "+Screen.height);

		// Start capturing
		Texture2D photoFrame = new Texture2D ((int)width, (int)height, TextureFormat.RGB24, false);
		Rect rec = new Rect (bottomLeft.x, bottomLeft.y, width, height);
		// Copies from the active render target into the texture's origin; Apply uploads the
		// pixels.
		photoFrame.ReadPixels (rec, 0, 0, false); 
		photoFrame.Apply ();

		return photoFrame;
	}

	void OnImageSaveFailed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog ("Fail to save. This app does not have the access to your photos or videos.");
	}

	void OnImageSaveSuccessed()
	{
		PluginManager.Instance.internalSDk.popAlertDialog ("Photo saved in album.");
	}



}
