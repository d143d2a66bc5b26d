/*
 * Runs a photo-decorating screen. It shows a captured or album-chosen photo inside a frame mask,
 * swaps frames and adds draggable sticker sprites when the decoration menu reports a click, and
 * rescales itself every frame to match the canvas width. Start hands the onClickItem and
 * selectedPhotoHandle callbacks to PhotoDecoration and PhotoAlbumUI, and sizes the mask from the
 * frame at index 1. Frames load a texture and a mask material that share one name, while stickers
 * are built by addDecoration under the sprite mask and reuse the photo's material. Update also
 * shows guide hints until a PlayerPrefs flag records that they were dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Decoration : MonoBehaviour {

	/// <summary>
	/// Menu item indexes are used directly as indexes into these arrays. In this array, index i
	/// names "i", but the three arrays below start at "1", so there index i names "i+1".
	/// </summary>
	string[] frameTextureNames = {
		"0",
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"7",
		"8",
		"9",
		"10",
		"11",
		"12",
	};

	string[] particleTextureNames = {
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"7",
		"8",
		"9",
		"10",
		"11",
		"12",
	};

	string[] picTextureNames = {
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"7",
		"8",
		"9",
		"10",
		"11",
		"12",
	};

	string[] textTextureNames = {
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"7",
		"8",
		"9",
		"10",
		"11",
		"12",
	};

	public GameObject photo;
	public GameObject frame;
	public PhotoDecoration photoDecoration;
	public SpriteMask spriteMask;
	public static bool showCrosspromoAds = false;
	public GameObject canvas;
	public GameObject lb;
	public GameObject rt;

	TransformGuid guid;
	bool addedDecoration = false;
	/// <summary>
	/// Holds the localScale.x read in Start, which Update multiplies by the canvas width ratio.
	/// </summary>
	float oriScale = 1f;

	// Use this for initialization
	void Start () {
		Input.multiTouchEnabled = true;

		Texture2D photoTexture = GameData.instance.capturedTexture;
		if (photoTexture != null) {
			Rect rect = new Rect (0, 0, photoTexture.width, photoTexture.height);
			Sprite sprite = Sprite.Create (photoTexture, rect, new Vector2 (0.5f, 0.5f));

			SpriteRenderer spriteRenderer = photo.GetComponent<SpriteRenderer> ();
			spriteRenderer.sprite = sprite;
		}

		photoDecoration.onClickItem = onClickItem;
		PhotoAlbumUI.selectedPhotoHandle = selectedPhotoHandle;

		string path = "Decoration/Frame/" + frameTextureNames [1];
		Texture2D texture = (Texture2D) Resources.Load (path);
		// Dividing by 100 converts pixels to world units at Sprite.Create's default of 100 pixels
		// per unit. A 600x800 texture gives the centred mask rect (-3, -4, 6, 8).
		Vector2 size = new Vector2 (texture.width / 100f, texture.height/100f);
		spriteMask.maskSize = new Rect (-size.x/2, -size.y/2, size.x, size.y);


		oriScale = transform.localScale.x;

		if (!IapManager.instance.CheckADRights ()) {
		}

		if (showCrosspromoAds) {
			showCrosspromoAds = false;
		}

		guid = canvas.GetComponent<TransformGuid> ();
		DragAndScale.usefull = true;
	}

	// Update is called once per frame
	void Update () {

		RectTransform rect = canvas.GetComponent<RectTransform> ();
		float w = rect.rect.width;

		CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler> ();
		float cw = canvasScaler.referenceResolution.x;

		//scale
		float scale = w / cw * oriScale;
		// For example, a canvas 1080 wide with a reference width of 720 and oriScale 1 gives a
		// uniform scale of 1.5.
		transform.localScale = new Vector3 (scale, scale, scale);

		// The scale hint waits until a photo sprite exists. If the hint is hidden it is switched
		// on, and the next touch or click hides it and stores Guided=1 so it stops appearing.
		if (photo.GetComponent<SpriteRenderer> ().sprite != null && PlayerPrefs.GetInt ("Guided") != 1) {

			if (guid.getActive ()) {
				if (Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
					guid.setActive (false, GuidType.kNone);
					PlayerPrefs.SetInt ("Guided", 1);
				}
			} else {
				guid.setActive (true, GuidType.kScale);
			}
		}

		// A second hint works the same way once any decoration has been added, remembered under
		// its own key.
		if (addedDecoration && PlayerPrefs.GetInt ("ParticleGuided") != 1) {
			if (guid.getActive ()) {
				if (Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
					guid.setActive (false, GuidType.kNone);
					PlayerPrefs.SetInt ("ParticleGuided", 1);
				}
			} else {
				guid.setActive (true, GuidType.kScale);
			}
		}
	}

	private void onClickItem (Transform itemTransform, ItemType itemType, int itemIndex)
	{
		Debug.Log("Decoration.onClickItem: " + itemIndex + ", itemType:" + itemType);
		switch (itemType) {
		case ItemType.eDecorationPhotoFrame:
			string path = "Decoration/Frame/" + frameTextureNames [itemIndex];
			Texture2D texture = (Texture2D) Resources.Load (path);
			Vector2 size = new Vector2 (texture.width / 100f, texture.height/100f);
			spriteMask.maskSize = new Rect (-size.x/2, -size.y/2, size.x, size.y);

			Sprite frameSprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			SpriteRenderer frameSpriteRenderer = frame.GetComponent<SpriteRenderer> ();
			frameSpriteRenderer.sprite = frameSprite;

			// The mask material is picked by the same frame name. It goes to the mask, the photo
			// and every child sprite renderer, so stickers already added are clipped by the new
			// frame too.
			string maskPath = "Decoration/Materials/FrameMaskMat" + frameTextureNames [itemIndex];
			Material mask = (Material)Resources.Load (maskPath);
			spriteMask.maskMaterials[0] = mask;
			photo.GetComponent<SpriteRenderer> ().material = mask;
			foreach (SpriteRenderer s in spriteMask.GetComponentsInChildren<SpriteRenderer>()) {
				s.material = mask;
			}

			break;
		case ItemType.eDecorationParticle:
			addedDecoration = true;
			GameObject decoTransformParticle = addDecoration("Particle", "Decoration/Particle", particleTextureNames[itemIndex]);
			// Each kind gets its own z depth: picture -1, particle -2, text -3. The scale of 1 set
			// here replaces the scale that addDecoration copied from the mask's parent.
			decoTransformParticle.transform.position = new Vector3(decoTransformParticle.transform.position.x, decoTransformParticle.transform.position.y, -2);
			decoTransformParticle.transform.localScale = new Vector3(1, 1, 1);
			break;
		case ItemType.eDecorationPaper:
			addedDecoration = true;
			GameObject decoTransformPic = addDecoration("Picture", "Decoration/Picture", picTextureNames[itemIndex]);
			decoTransformPic.transform.position = new Vector3(decoTransformPic.transform.position.x, decoTransformPic.transform.position.y, -1);
			decoTransformPic.transform.localScale = new Vector3(1, 1, 1);
			break;
		case ItemType.eDecorationText:
			addedDecoration = true;
			GameObject decoTransformText = addDecoration("Text", "Decoration/Text", textTextureNames[itemIndex]);
			decoTransformText.transform.position = new Vector3(decoTransformText.transform.position.x, decoTransformText.transform.position.y, -3);
			decoTransformText.transform.localScale = new Vector3(1, 1, 1);
			break;
		default:
			break;
		}
	}

	GameObject addDecoration (string decoName, string decoImagePath, string decoImageName)
	{
		GameObject go = new GameObject ();
		go.name = decoName;
		go.transform.parent = spriteMask.transform;

		go.transform.position = new Vector3 (transform.position.x, transform.position.y, -1);

		SpriteRenderer sr = go.AddComponent<SpriteRenderer> ();
		// Loads every sprite in the folder and keeps the first one whose name matches. If none
		// matches, sprite stays null and the renderer is left empty.
		Sprite[] resourceList = Resources.LoadAll<Sprite>(decoImagePath);
		Sprite sprite = null;
		for (int i = 0; i < resourceList.Length; i++)
		{
			if (resourceList [i].name == decoImageName)
			{
				sprite = resourceList [i];
				break;
			}
		}
		sr.sprite = sprite;
		sr.material = photo.GetComponent<SpriteRenderer> ().material;
		go.transform.localScale = spriteMask.transform.parent.localScale;

		DragAndScale dragAndScale = go.AddComponent<DragAndScale> ();
		dragAndScale.scaleSensitivity = 100f;
		dragAndScale.dragSensitivity = 30f;
		dragAndScale.scaleUnit = 0.1f;

		// The collider is added after the sprite is assigned, so it takes the sprite's bounds as
		// its size.
		go.AddComponent<BoxCollider2D> ();

		return go;
	}

	void selectedPhotoHandle (Sprite selectedPhoto)
	{
		// The sprite covers the whole texture of the chosen photo with a centred pivot.
		Sprite sprite = Sprite.Create(selectedPhoto.texture, new Rect (0, 0, selectedPhoto.texture.width, selectedPhoto.texture.height), new Vector2(0.5f, 0.5f));
		photo.GetComponent<SpriteRenderer> ().sprite = sprite;

		// Scale, rotation and position are reset so a newly chosen photo starts untransformed,
		// dropping any earlier drag or scale.
		photo.transform.localScale = new Vector3(1f, 1f, 1f);

		// A default Quaternion is all zeros; setting eulerAngles to zero turns it into the
		// identity rotation.
		Quaternion rotation = new Quaternion();
		rotation.eulerAngles = new Vector3(0,0,0);
		photo.transform.localRotation = rotation;

		photo.transform.localPosition = new Vector3(0, 0, 0);

	}
}
