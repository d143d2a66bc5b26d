// Stands in for OpenCVForUnity's Mat: an RGBA frame, pixels row 0 = bottom, index = y * width + x.
using UnityEngine;

namespace OpenCVForUnity
{
    public class Mat
    {
        public int width;
        public int height;
        public Color32[] pixels;

        public Mat(int width, int height, Color32[] pixels)
        {
            this.width = width;
            this.height = height;
            this.pixels = pixels;
        }
    }
}
