// Stands in for OpenCVForUnity's WebCamTextureToMatHelper (the device camera): frames come from the image file in env UNITY_WEBCAM_IMAGE.
using System;
using System.IO;
using UnityEngine;

namespace OpenCVForUnity
{
    public class WebCamTextureToMatHelper : MonoBehaviour
    {
        Texture2D _image;
        Mat _mat;
        int _matFrame = -1;
        bool _playing;

        public void Initialize()
        {
            string path = Environment.GetEnvironmentVariable("UNITY_WEBCAM_IMAGE");
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                _image = new Texture2D(2, 2);
                _image.LoadImage(File.ReadAllBytes(path));
            }
        }

        public void Play()
        {
            _playing = true;
        }

        public void Pause()
        {
            _playing = false;
        }

        public bool IsPlaying()
        {
            return _playing;
        }

        public bool DidUpdateThisFrame()
        {
            return _playing && _image != null;
        }

        // A fresh copy of the image once per frame, so drawing on it never accumulates.
        public Mat GetMat()
        {
            if (_image != null && (_mat == null || (_playing && _matFrame != Time.frameCount)))
            {
                _mat = new Mat(_image.width, _image.height, (Color32[])_image.GetPixels32().Clone());
                _matFrame = Time.frameCount;
            }
            return _mat;
        }

        public void Dispose()
        {
            _playing = false;
            _image = null;
            _mat = null;
        }
    }
}
