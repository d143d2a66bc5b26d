/*
 * Runs the DIY makeup scene on top of WebCamTextureToMatScene, letting item clicks in the
 * TakingPhotoOfDiy view choose which blush, eye shadow, lips and head textures the base scene
 * applies. Each selection is stored as an index where 0 means none and n means the (n-1)th name,
 * and the overridden getters turn that index into a texture loaded from Resources under
 * mask/BuildIn. The webcam helper is paused while a video ad shows and resumed when it closes. A
 * shared flag makes the view prompt for a face or confirm one only when detection changes state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using OpenCVForUnity;
using DlibFaceLandmarkDetector;
using UnityEngine.UI;

namespace DlibFaceLandmarkDetectorProject
{
    public class DIYEffectScene : WebCamTextureToMatScene
    {
        public GameObject photoTakingOfDIYView;

        /// <summary>
        /// Starting at true means the first faceDetected call notifies the view, while an
        /// askforFace call before any detection stays silent.
        /// </summary>
        bool _askedFace = true;

        // Use this for initialization
        void Start()
        {
            base.Start();

            // GetComponent returns null when the view lacks a TakingPhotoOfDiy component, so the
            // assignment below would then throw.
            TakingPhotoOfDiy controller = photoTakingOfDIYView.GetComponent<TakingPhotoOfDiy>();

            controller.onClickItem = OnClickItem;

            if (!IapManager.instance.CheckADRights())
            {
            }
             
            if (showCrosspromoAds)
            {
                ScheduleManager.Schedule(() =>
                {
                }, 1f);

                // The flag is static, so resetting it here limits the scheduled call to one scene
                // start until other code sets it true again.
                showCrosspromoAds = false;
            }

            // Added on every Start and removed in OnDestroy, so each visit registers them once.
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
        /// Only video ads drive the camera; other ad types leave playback as it is.
        /// </summary>
        public void OnCloseVideo(AdType adType)
        {
            if(adType == AdType.kADTypeVideo)
            {
                webCamTextureToMatHelper.Play();
            }
        }
        public void OnAdsShow(AdType adType)
        {
            if(adType == AdType.kADTypeVideo)
            {
                webCamTextureToMatHelper.Pause();
            }
        }
        public static bool showCrosspromoAds = false;
        /// <summary>
        /// Stores the clicked index for the matching slot; eDiyRouge sets the lips slot, and item
        /// types not listed change nothing.
        /// </summary>
        void OnClickItem(Transform clickedTransform, ItemType diyType, int index)
        {
            Debug.Log("clicked: " + index + " of type:" + diyType);

            switch (diyType)
            {
                case ItemType.eDiyBlusher:
                    blushTextureIndex = index;
                    break;
                case ItemType.eDiyEyeShadow:
                    eyeShadowTextureIndex = index;
                    break;
                case ItemType.eDiyHeadWear:
                    headTextureIndex = index;
                    break;
                case ItemType.eDiyRouge:
                    lipsTextureIndex = index;
                    break;
            }
        }

        protected override Texture getEyeShadowTexture()
        {
            Texture texture = null;
            // The index is 1-based against the name array: index 3 loads eyeShadowTextureNames[2],
            // and 0 returns null.
            if (eyeShadowTextureIndex > 0)
            {
                texture = (Texture)Resources.Load("mask/BuildIn/" + eyeShadowTextureNames[eyeShadowTextureIndex - 1]);
            }

            return texture;
        }

        protected override Texture getBlushTexture()
        {
            Texture texture = null;
            if (blushTextureIndex > 0)
            {
                texture = (Texture)Resources.Load("mask/BuildIn/" + blushTextureNames[blushTextureIndex - 1]);
            }

            return texture;
        }

        protected override Texture getLipsTexture()
        {
            Texture texture = null;
            if (lipsTextureIndex > 0)
            {
                texture = (Texture)Resources.Load("mask/BuildIn/" + lipsTextureNames[lipsTextureIndex - 1]);
            }

            return texture;
        }

        //method for loading head textre image from Resources folder
        protected override Texture2D getHeadTexture()
        {
            Texture2D tex = null;
            if (headTextureIndex > 0)
            {
                string path = "mask/BuildIn/" + headTextureNames[headTextureIndex - 1];
                tex = (Texture2D)Resources.Load(path);
            }
            return tex;
        }

        protected override Sprite getHeadSprite()
        {
            Sprite sprite = null;
            if (headTextureIndex > 0)
            {
                // TryGetValue leaves sprite null when the head name has no entry in headSprites.
                if (headSprites.TryGetValue(headTextureNames[headTextureIndex - 1], out sprite))
                {
                    Debug.Log("head Sprite: " + sprite);
                }
            }
            else
            {
                //add blank sprite
                string path = "mask/BuildIn/blank";
                Texture2D tex = (Texture2D)Resources.Load(path);
                // A 1x1 rect at the texture origin with a bottom-left pivot, so at least 1x1 of
                // the blank texture must load.
                sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, 1.0f, 1.0f), new Vector2(0.0f, 0.0f));
            }
            return sprite;
        }

        protected override void askforFace()
        {
            // Urges the user only on a switch from detected to not detected; repeated calls stay
            // silent.
            if (!_askedFace)
            {
                photoTakingOfDIYView.GetComponent<TakingPhotoOfDiy>().UrgeUserFace();
            }
            _askedFace = true;
        }

        protected override void faceDetected()
        {
            // Reports recognition once per switch back to a detected face, then clears the flag so
            // askforFace can prompt again.
            if (_askedFace)
            {
                photoTakingOfDIYView.GetComponent<TakingPhotoOfDiy>().RecognisedFace();
            }
            _askedFace = false;
        }
    }
}
