/*
 * Connects camera face tracking to the built-in filter view. Start hooks the view's item clicks
 * into the texture indices and subscribes to ad show and close events, which OnDestroy
 * unsubscribes. Video ads pause the camera helper while they play. The two face overrides flip
 * _askedFace so the view hears only about changes between face found and face lost, not about
 * every frame.
 */
using UnityEngine;
using OpenCVForUnity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DlibFaceLandmarkDetector;

namespace DlibFaceLandmarkDetectorProject
{
    public class BuildInEffectScene : WebCamTextureToMatScene
    {

        public GameObject photoTakingOfBuildInEffectsView;
        /// <summary>
        /// Starts true, so the first face detection calls RecognisedFace. The first askforFace does
        /// nothing, because the view's own Awake already urges the user to show a face.
        /// </summary>
        bool _askedFace = true;


        // Use this for initialization
        void Start()
        {
            base.Start();

            TakingPhotoOfBuildInEffect takingPhotoOfBuildInEffect = photoTakingOfBuildInEffectsView.GetComponent<TakingPhotoOfBuildInEffect>();

            takingPhotoOfBuildInEffect.onClickItemCallBack = OnClickItem;

            if (IapManager.instance.CheckADRights() == false)
            {
            }
			if (showCrosspromoAds)
			{
				ScheduleManager.Schedule(() =>
				{
				}, 1);
				showCrosspromoAds = false;
			}

            PluginManager.Instance.OnAdsRemoveHandler += OnCloseVideo;
            PluginManager.Instance.OnAdsShowHandler += OnAdsShow;
        }

        void OnDestroy()
        {
            base.OnDestroy();
            PluginManager.Instance.OnAdsRemoveHandler -= OnCloseVideo;
            PluginManager.Instance.OnAdsShowHandler -= OnAdsShow;
        }

        /// <summary>
        /// Resumes the camera only after a video ad closes, matching the pause in OnAdsShow.
        /// </summary>
        public void OnCloseVideo(AdType adType)
        {
            if (adType == AdType.kADTypeVideo)
            {
                webCamTextureToMatHelper.Play();
            }
        }

        public void OnAdsShow(AdType adType)
        {
            Debug.Log("BuildInEffectScene.OnAdsShow: " + adType);
            if (adType == AdType.kADTypeVideo)
            {
                webCamTextureToMatHelper.Pause();
            }
        }

        public static bool showCrosspromoAds = false;

        /// <summary>
        /// The item's GameObject name is parsed as a number, and that one index drives head, lips,
        /// blush and eye shadow together. For example, an item named "3" sets all four to 3. A name
        /// that is not a number makes int.Parse throw.
        /// </summary>
        void OnClickItem(Transform clickedTransform)
        {
            headTextureIndex = int.Parse(clickedTransform.name);

            lipsTextureIndex = int.Parse(clickedTransform.name);
            blushTextureIndex = int.Parse(clickedTransform.name);
            eyeShadowTextureIndex = int.Parse(clickedTransform.name);
        }

        /// <summary>
        /// Calls UrgeUserFace only on the change from detected to not detected, since _askedFace
        /// stays true while no face is seen.
        /// </summary>
        protected override void askforFace()
        {
            if (!_askedFace)
            {
                photoTakingOfBuildInEffectsView.GetComponent<TakingPhotoOfBuildInEffect>().UrgeUserFace();
            }
            _askedFace = true;
        }
        protected override void faceDetected()
        {
            if (_askedFace)
            {
                photoTakingOfBuildInEffectsView.GetComponent<TakingPhotoOfBuildInEffect>().RecognisedFace();
            }
            _askedFace = false;
        }
    }
}
