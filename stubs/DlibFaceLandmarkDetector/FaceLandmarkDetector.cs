// Stands in for the dlib plug-in's FaceLandmarkDetector: the face is the area unlike the frame's corner colour, landmarks sit at fixed proportions of it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DlibFaceLandmarkDetector
{
    public class FaceLandmarkDetector : DisposableDlibObject
    {
        Color32[] _pixels;
        int _width;
        int _height;

        public FaceLandmarkDetector(string modelPath) : base(new IntPtr(1))
        {
        }

        public void SetImage(Color32[] pixels, int width, int height)
        {
            ThrowIfDisposed();
            _pixels = pixels;
            _width = width;
            _height = height;
        }

        // Bounding box (pixel space, y up) of the pixels whose colour differs from pixel (0, 0) by more than 60 (sum of |dR|+|dG|+|dB|).
        public List<Rect> Detect()
        {
            ThrowIfDisposed();
            List<Rect> faces = new List<Rect>();
            if (_pixels == null || _pixels.Length == 0)
                return faces;
            Color32 c = _pixels[0];
            int x0 = _width, y0 = _height, x1 = -1, y1 = -1;
            for (int y = 0; y < _height; y++)
            {
                for (int x = 0; x < _width; x++)
                {
                    Color32 p = _pixels[y * _width + x];
                    if (Math.Abs(p.r - c.r) + Math.Abs(p.g - c.g) + Math.Abs(p.b - c.b) > 60)
                    {
                        x0 = Math.Min(x0, x); x1 = Math.Max(x1, x);
                        y0 = Math.Min(y0, y); y1 = Math.Max(y1, y);
                    }
                }
            }
            if (x1 >= 0)
                faces.Add(new Rect(x0, y0, x1 - x0 + 1, y1 - y0 + 1));
            return faces;
        }

        // dlib's 68 points at fixed fractions (u across, v up) of the face box.
        public List<Vector2> DetectLandmark(Rect r)
        {
            ThrowIfDisposed();
            List<Vector2> p = new List<Vector2>();
            Action<double, double> add = (u, v) => p.Add(new Vector2(r.x + (float)u * r.width, r.y + (float)v * r.height));
            for (int i = 0; i <= 16; i++)  // jaw: half ellipse from (0, 0.5) via the chin (0.5, 0) to (1, 0.5)
                add(0.5 - 0.5 * Math.Cos(Math.PI * i / 16), 0.5 - 0.5 * Math.Sin(Math.PI * i / 16));
            for (int k = 0; k < 10; k++)  // brows: u 0.15..0.45 and 0.55..0.85, v 0.65 with a small arch
                add(0.15 + 0.4 * (k / 5) + 0.075 * (k % 5), 0.65 + 0.03 * Math.Sin(Math.PI * (k % 5) / 4));
            for (int k = 0; k < 9; k++)  // nose: bridge u 0.5 v 0.6..0.405, nostrils v 0.36 u 0.42..0.58
                add(k < 4 ? 0.5 : 0.42 + 0.04 * (k - 4), k < 4 ? 0.6 - 0.065 * k : 0.36);
            double[] ex = { -0.08, -0.03, 0.03, 0.08, 0.03, -0.03 }, ey = { 0, 0.03, 0.03, 0, -0.03, -0.03 };
            for (int k = 0; k < 12; k++)  // eyes centred at (0.3, 0.55) and (0.7, 0.55), outer box 0.16 x 0.06
                add(0.3 + 0.4 * (k / 6) + ex[k % 6], 0.55 + ey[k % 6]);
            for (int k = 0; k < 20; k++)  // lips centred at (0.5, 0.22) from the left corner over the top: outer 0.3 x 0.12, inner 0.2 x 0.04
            {
                double a = Math.PI - 2 * Math.PI * (k < 12 ? k / 12.0 : (k - 12) / 8.0);
                add(0.5 + (k < 12 ? 0.15 : 0.1) * Math.Cos(a), 0.22 + (k < 12 ? 0.06 : 0.02) * Math.Sin(a));
            }
            return p;
        }
    }
}
