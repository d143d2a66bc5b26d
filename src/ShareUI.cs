/*
 * Share panel attached by PhotoDecoration. Its buttons pass the JPEG bytes that
 * PhotoDecoration.TakePhoto stored in GameData.shareImgBytes to the share plugin, either directly
 * for Instagram or as the path of a file written first. Back plays the hide animation, then after
 * 0.5 s deactivates the panel and sets DragAndScale.usefull again.
 */
using UnityEngine;
using UnityEngine.UI;
using Plugin_Ext;
using System.IO;

public class ShareUI : MonoBehaviour
{
	Button backBtn;
	Button homeBtn;
	Button facebookBtn;
	Button instagramBtn;
	Button twitterBtn;
	Button emailBtn;

	Animator animator;

	string lMsg = "Hey, my friend. I just took a selfie with  the new app, Candy Mirror from @Sunny Pixel. I love it! What do you think?";
	string lSubject = "Check out my candy makeup look !";

	void Awake()
	{
		
		backBtn = transform.Find ("BackButton").GetComponent<Button> ();
		homeBtn = transform.Find ("HomeButton").GetComponent<Button> ();

		facebookBtn = transform.Find ("BtnFaceBook").GetComponent<Button> ();
		instagramBtn = transform.Find ("BtnInstogrom").GetComponent<Button> ();
		twitterBtn = transform.Find ("BtnTwitter").GetComponent<Button> ();
		emailBtn = transform.Find ("BtnEmail").GetComponent<Button> ();

		facebookBtn.onClick.AddListener (OnFaceBookBtn);
		instagramBtn.onClick.AddListener (OnInstagramBtn);
		twitterBtn.onClick.AddListener (OnTwitterBtn);
		emailBtn.onClick.AddListener (OnEmailBtn);

		backBtn.onClick.AddListener (OnBackBtn);
		homeBtn.onClick.AddListener (OnHomeBtn);

		animator = transform.GetComponent<Animator> ();
	}

	void OnBackBtn()
	{
		animator.SetTrigger ("hide");
		// The delay lets the hide animation play before the panel is deactivated.
		ScheduleManager.Schedule (()=>{
			gameObject.SetActive(false);
			DragAndScale.usefull = true;
		},0.5f);
	}

	void OnHomeBtn()
	{
		UIManager.OpenHomeScene (0, false, false);
	}

	void OnFaceBookBtn()
	{

		// Each Facebook, Twitter or email share writes a new file through SaveImage.
		PluginManager.Instance.sharePlugin.ShareToFacebook (string.Empty, SaveImage (GameData.shareImgBytes));
	}

	void OnInstagramBtn()
	{
		Plugin_Ext.PluginManager.Instance.sharePlugin.ShareToInstagram (string.Empty, GameData.shareImgBytes);
	}

	void OnTwitterBtn()
	{
		PluginManager.Instance.sharePlugin.ShareToTwitter (string.Empty, SaveImage (GameData.shareImgBytes));
	}

	void OnEmailBtn()
	{
		PluginManager.Instance.sharePlugin.ShareToEmail (lSubject, lMsg,SaveImage(GameData.shareImgBytes));
	}




	/// <summary>
	/// Writes the bytes to a GUID-named .jpg under persistentDataPath and returns its path; nothing
	/// here deletes these files, so each share adds one.
	/// </summary>
	string SaveImage(byte[] bytes)
	{
		string savePath = Application.persistentDataPath+"/"+System.Guid.NewGuid()+".jpg";    
		System.IO.File.WriteAllBytes(savePath,bytes);
		return savePath;
	}
}
