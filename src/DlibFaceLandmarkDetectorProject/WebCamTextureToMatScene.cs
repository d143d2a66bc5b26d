/*
 * Each time the camera helper reports a new frame, this component takes that frame's pixels, finds
 * faces with the landmark detector, and draws the chosen masks onto the first face before copying
 * the pixels into its displayed texture. Start sets up the helper and, when the model file is
 * present, the detector; Update only works with what Start created. The four indexes select masks
 * through virtual getters, so a subclass can supply other masks, and askforFace and faceDetected
 * are hooks telling it whether a face was seen. Head wear sprites are created once per texture
 * name and kept in headSprites.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using OpenCVForUnity;
using DlibFaceLandmarkDetector;

namespace DlibFaceLandmarkDetectorProject
{
    /// <summary>
    /// Camera scene base: finds the face in each new camera frame and alpha-blends the chosen eye
    /// shadow, blush, lips and head wear masks onto it at the face landmarks.
    /// </summary>
    public class WebCamTextureToMatScene : MonoBehaviour
    {
        // The camera frame with the makeup drawn on it, refreshed on every new frame.
        public Texture2D texture;

        protected WebCamTextureToMatHelper webCamTextureToMatHelper;
        protected FaceLandmarkDetector faceLandmarkDetector;

        /// <summary>
        /// An index outside its names array makes the getters return null, and that layer is then
        /// skipped.
        /// </summary>
        protected int headTextureIndex;
        protected int lipsTextureIndex;
        protected int blushTextureIndex;
        protected int eyeShadowTextureIndex;

        // Mask names under Resources/mask/BuildIn/.
        protected string[] eyeShadowTextureNames = { "eyeshadow1", "eyeshadow2", "eyeshadow3" };
        protected string[] blushTextureNames = { "blush1", "blush2", "blush3" };
        protected string[] lipsTextureNames = { "lips1", "lips2", "lips3" };
        protected string[] headTextureNames = { "head1", "head2", "head3" };

        // Head wear sprites by texture name, each created once.
        protected Dictionary<string, Sprite> headSprites = new Dictionary<string, Sprite>();

        protected void Start()
        {
            // An existing helper on the object is reused; one is added only when none is attached.
            webCamTextureToMatHelper = GetComponent<WebCamTextureToMatHelper>();
            if (webCamTextureToMatHelper == null)
            {
                webCamTextureToMatHelper = gameObject.AddComponent<WebCamTextureToMatHelper>();
            }
            webCamTextureToMatHelper.Initialize();
            webCamTextureToMatHelper.Play();

            // The model is downloaded by Home; without it no face is ever found.
            string modelPath = Application.persistentDataPath + "/shape_predictor_68_face_landmarks.dat";
            if (File.Exists(modelPath))
            {
                faceLandmarkDetector = new FaceLandmarkDetector(modelPath);
            }
            else
            {
                Debug.LogError("shape_predictor_68_face_landmarks.dat is missing: " + modelPath);
            }
        }

        protected void Update()
        {
            // Frames the helper has not refreshed are skipped, so makeup is drawn only on fresh
            // pixels.
            if (webCamTextureToMatHelper == null || !webCamTextureToMatHelper.IsPlaying() || !webCamTextureToMatHelper.DidUpdateThisFrame())
            {
                return;
            }

            Mat mat = webCamTextureToMatHelper.GetMat();
            // An empty list without a detector sends the frame down the no-face path.
            List<Rect> faces = new List<Rect>();
            if (faceLandmarkDetector != null)
            {
                faceLandmarkDetector.SetImage(mat.pixels, mat.width, mat.height);
                faces = faceLandmarkDetector.Detect();
            }

            if (faces.Count == 0)
            {
                askforFace();
            }
            else
            {
                faceDetected();
                // Only the first face is made up; drawMakeup indexes its landmark list directly up
                // to point 59.
                drawMakeup(mat, faceLandmarkDetector.DetectLandmark(faces[0]));
            }

            // The texture is rebuilt and rebound to the renderer when the frame size changes,
            // since SetPixels32 needs exactly width times height pixels.
            if (texture == null || texture.width != mat.width || texture.height != mat.height)
            {
                texture = new Texture2D(mat.width, mat.height);
                GetComponent<Renderer>().material.mainTexture = texture;
            }
            texture.SetPixels32(mat.pixels);
            texture.Apply();
        }

        /// <summary>
        /// Both the helper and the detector are disposed when the scene object goes away.
        /// </summary>
        protected void OnDestroy()
        {
            if (webCamTextureToMatHelper != null)
            {
                webCamTextureToMatHelper.Dispose();
            }
            if (faceLandmarkDetector != null)
            {
                faceLandmarkDetector.Dispose();
            }
        }

        void drawMakeup(Mat mat, List<Vector2> p)
        {
            // Eye shadow: each eye's box, stretched to half its height below and a full height above.
            Texture eyeShadow = getEyeShadowTexture();
            foreach (Rect eye in new[] { bounds(p, 36, 41), bounds(p, 42, 47) })
            {
                // Example: an eye box with y 50 to 56 (height 6) becomes a blend box from y 47 to
                // 62.
                blend(mat, eyeShadow, eye.x, eye.y - eye.height / 2, eye.xMax, eye.yMax + eye.height);
            }

            // Blush: from jaw point 2 to the inner eye corner 39, and 42 to jaw point 14, up to the eye bottom.
            Texture blush = getBlushTexture();
            blend(mat, blush, p[2].x, p[2].y, p[39].x, bounds(p, 36, 41).y);
            // When the jaw point lies at or above the eye bottom, the box is empty and blend draws
            // nothing.
            blend(mat, blush, p[42].x, p[14].y, p[14].x, bounds(p, 42, 47).y);

            Rect lips = bounds(p, 48, 59);
            blend(mat, getLipsTexture(), lips.x, lips.y, lips.xMax, lips.yMax);

            // Head wear: as wide as the jaw (0..16), standing on the brows, keeping the sprite's aspect.
            Texture2D headTexture = getHeadTexture();
            // Each head texture gets its sprite only once, on the first frame it is used.
            if (headTexture != null && !headSprites.ContainsKey(headTexture.name))
            {
                headSprites[headTexture.name] = Sprite.Create(headTexture, new Rect(0, 0, headTexture.width, headTexture.height), new Vector2(0.5f, 0.5f));
            }
            Sprite head = getHeadSprite();
            // Guards the aspect division below against a zero-width sprite.
            if (head != null && head.rect.width >= 1 && head.rect.height >= 1)
            {
                float top = bounds(p, 17, 26).yMax;
                float width = p[16].x - p[0].x;
                // Example: a jaw 200 wide with a 100 by 50 sprite gives a box 100 high starting at
                // the top of the brows.
                blend(mat, head.texture, p[0].x, top, p[16].x, top + width * head.rect.height / head.rect.width, head.rect);
            }
        }

        /// <summary>
        /// The range from..to is inclusive, and every index in it must exist in p.
        /// </summary>
        static Rect bounds(List<Vector2> p, int from, int to)
        {
            float x0 = p[from].x, y0 = p[from].y, x1 = x0, y1 = y0;
            for (int i = from + 1; i <= to; i++)
            {
                x0 = Mathf.Min(x0, p[i].x); x1 = Mathf.Max(x1, p[i].x);
                y0 = Mathf.Min(y0, p[i].y); y1 = Mathf.Max(y1, p[i].y);
            }
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }

        // Stretches the src region of the mask over the box and alpha-blends it onto the frame pixels whose centre lies inside.
        static void blend(Mat mat, Texture texture, float x0, float y0, float x1, float y1, Rect? region = null)
        {
            Texture2D mask = texture as Texture2D;
            // A null mask, a mask that is not a Texture2D, or an empty or inverted box draws
            // nothing.
            if (mask == null || x1 <= x0 || y1 <= y0)
            {
                return;
            }
            Rect src = region ?? new Rect(0, 0, mask.width, mask.height);
            Color32[] m = mask.GetPixels32();
            // A pixel is covered when its centre x+0.5 lies in [x0, x1); for x0 10.2 and x1 12.7
            // this gives xa 10 and xb 13, so pixels 10 to 12. Both ends are clamped to the frame.
            int xa = System.Math.Max(0, (int)System.Math.Ceiling(x0 - 0.5f)), xb = System.Math.Min(mat.width, (int)System.Math.Ceiling(x1 - 0.5f));
            int ya = System.Math.Max(0, (int)System.Math.Ceiling(y0 - 0.5f)), yb = System.Math.Min(mat.height, (int)System.Math.Ceiling(y1 - 0.5f));
            for (int y = ya; y < yb; y++)
            {
                // The mask row comes from where the pixel centre falls within the box: y0 0, y1
                // 10, src height 100 and y 4 give row 45. The clamp keeps edge pixels inside the
                // region, and src.y offsets into the sprite's rectangle.
                int sy = (int)src.y + Mathf.Clamp((int)((y + 0.5f - y0) / (y1 - y0) * src.height), 0, (int)src.height - 1);
                for (int x = xa; x < xb; x++)
                {
                    int sx = (int)src.x + Mathf.Clamp((int)((x + 0.5f - x0) / (x1 - x0) * src.width), 0, (int)src.width - 1);
                    Color32 s = m[sy * mask.width + sx];
                    Color32 d = mat.pixels[y * mat.width + x];
                    float a = s.a / 255f;
                    // Each channel moves from the frame colour toward the mask colour by the mask
                    // alpha, rounded: alpha 0 keeps the pixel, alpha 255 replaces it. The frame's
                    // own alpha is kept.
                    mat.pixels[y * mat.width + x] = new Color32((byte)(d.r + (s.r - d.r) * a + 0.5f), (byte)(d.g + (s.g - d.g) * a + 0.5f), (byte)(d.b + (s.b - d.b) * a + 0.5f), d.a);
                }
            }
        }

        // Built-in filters: the index picks the mask as it is; out of range draws nothing.
        Texture loadMask(string[] names, int index)
        {
            // Resources.Load returns null for a missing asset, which also skips the layer.
            return index >= 0 && index < names.Length ? (Texture)Resources.Load("mask/BuildIn/" + names[index]) : null;
        }

        protected virtual Texture getEyeShadowTexture()
        {
            return loadMask(eyeShadowTextureNames, eyeShadowTextureIndex);
        }

        protected virtual Texture getBlushTexture()
        {
            return loadMask(blushTextureNames, blushTextureIndex);
        }

        protected virtual Texture getLipsTexture()
        {
            return loadMask(lipsTextureNames, lipsTextureIndex);
        }

        protected virtual Texture2D getHeadTexture()
        {
            // A loaded asset that is not a Texture2D becomes null here.
            return loadMask(headTextureNames, headTextureIndex) as Texture2D;
        }

        protected virtual Sprite getHeadSprite()
        {
            Sprite sprite = null;
            if (headTextureIndex >= 0 && headTextureIndex < headTextureNames.Length)
            {
                // The key is the configured name, while drawMakeup stores sprites under the loaded
                // texture's name, so a sprite is only found after drawMakeup has cached it.
                headSprites.TryGetValue(headTextureNames[headTextureIndex], out sprite);
            }
            return sprite;
        }

        protected virtual void askforFace()
        {
        }

        protected virtual void faceDetected()
        {
        }
    }
}
