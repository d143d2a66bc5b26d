/*
 * Lets the user press a 2D collider under the pointer, drag it within a canvas rectangle, pinch to
 * scale it and twist two fingers to rotate it. Update drives all of this. A press raycasts and
 * calls Selected, which records the pointer offset and enlarges and fades the sprite. Release
 * calls Unselected, which reverses those changes and clears target. A drag begins only after the
 * pointer has moved past dragSensitivity, and the static usefull and dragRect are shared by every
 * instance.
 */
using UnityEngine;

public class DragAndScale : MonoBehaviour
{
    /// <summary>
    /// Static; when false, Update returns at once, so no selection, drag, scale or rotation takes
    /// place in any instance.
    /// </summary>
    public static bool usefull = true;

    private bool dragable;

    /// <summary>
    /// Finger spacing in pixels at the last scale step. A value in (-1, 1] means there is no
    /// baseline, so the next two-finger frame only records the spacing.
    /// </summary>
    private float distance;

    /// <summary>
    /// Growth applied each frame as localScale *= 1 + scaleDelta. It gains scaleUnit on each step
    /// frame and resets to 0 on a frame without a step, so two step frames in a row give factors
    /// 1.1 and then 1.2.
    /// </summary>
    private float scaleDelta;

    public float scaleSensitivity = 100f;

    public float dragSensitivity = 10f;

    public float scaleUnit = 0.1f;

    private Transform target;

    public Camera renderCamera;

    /// <summary>
    /// Rectangle a press must start in and a drag must stay in, tested through its world corners.
    /// If it is unset when a drag begins, it is looked up from the object named Canvas.
    /// </summary>
    public static RectTransform dragRect;

    private Vector3 posZ = Vector3.zero;

    /// <summary>
    /// Holds the target's z at selection, with x and y zeroed. Unselected fills in the current x
    /// and y, so the object ends at its original depth.
    /// </summary>
    private Vector3 originPosZ = Vector3.zero;

    private Vector3 distanceXYZ = Vector3.zero;

    private Vector3 lastPosition = Vector3.zero;

    private Vector3[] corners = new Vector3[4];

    private void Awake()
    {
        if (renderCamera == null)
        {
            renderCamera = Camera.main;
        }

        posZ.z = renderCamera.nearClipPlane;
    }

    private void Selected(Transform selected)
    {
        target = selected;
        // Offset from the target to the pointer, flattened to x and y. Subtracting it while
        // dragging keeps the grab point under the pointer: pressing 0.2 right of centre keeps the
        // centre 0.2 left of the pointer.
        distanceXYZ = renderCamera.ScreenToWorldPoint(Input.mousePosition) - target.position;
        distanceXYZ.z = 0;

        originPosZ = target.position;
        originPosZ.x = 0;
        originPosZ.y = 0;

        SpriteRenderer sr = selected.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            Color alpha = sr.color;
            alpha.a = 0.8f;
            sr.color = alpha;
        }
        Vector3 destScale = selected.localScale;
        destScale.x += 0.03f;
        destScale.y += 0.03f;
        selected.localScale = destScale;
    }

    private void Unselected(Transform selected)
    {
        distanceXYZ = Vector3.zero;
        originPosZ.x = target.position.x;
        originPosZ.y = target.position.y;
        selected.position = originPosZ;

        SpriteRenderer sr = selected.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            Color alpha = sr.color;
            alpha.a = 1;
            sr.color = alpha;
        }
        Vector3 destScale = selected.localScale;
        destScale.x -= 0.03f;
        destScale.y -= 0.03f;
        selected.localScale = destScale;
    }

    private void Update()
    {
        if (!usefull)
        {
            return;
        }

        if (renderCamera == null)
        {
            renderCamera = Camera.main;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mouseWorldPos = renderCamera.ScreenToWorldPoint(Input.mousePosition);
            // A press outside the rectangle returns before lastPosition is set, so nothing is
            // selected and no drag can start.
            if (dragRect != null)
            {
                dragRect.GetWorldCorners(corners);
                if (mouseWorldPos.x > corners[0].x && mouseWorldPos.x < corners[2].x &&
                    mouseWorldPos.y > corners[0].y && mouseWorldPos.y < corners[2].y)
                {
                    // enter photo area to select
                }
                else
                {
                    return;
                }
            }

            lastPosition = Input.mousePosition;
            RaycastHit2D hit = Physics2D.Raycast(renderCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if (hit.collider != null)
            {
                Selected(hit.collider.transform);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            dragable = false;
            lastPosition = Vector3.zero;
            if (target != null)
            {
                Unselected(target);
                target = null;
            }
        }
        if (target == null)
        {
            return;
        }

        if (Input.touchCount < 2)
        {
            if (!dragable)
            {
                float d = Vector3.Distance(lastPosition, Input.mousePosition);
                // Release resets lastPosition to zero, and the magnitude test skips frames without
                // a recorded press. For example, with dragSensitivity 10, a move of 15 pixels from
                // the press point starts dragging.
                if (lastPosition.magnitude > 2 && d > dragSensitivity)
                {
                    dragable = true;
                }
            }
            else
            {
                if (dragRect == null)
                {
                    dragRect = GameObject.Find("Canvas").GetComponent<RectTransform>();
                }

                Vector3 currentPos = renderCamera.ScreenToWorldPoint(Input.mousePosition);
                if (dragRect != null)
                {
                    dragRect.GetWorldCorners(corners);
                    // An object named Photo must stay 0.5 inside the rectangle horizontally and
                    // 1.5 vertically. At that margin it stops moving and is never destroyed.
                    if (target.name == "Photo")
                    {
                        float mid = 0.5f;
                        if (currentPos.x > corners[0].x + mid && currentPos.x < corners[2].x - mid &&
                           currentPos.y > corners[0].y + mid * 3 && currentPos.y < corners[2].y - mid * 3)
                        {
                            currentPos -= distanceXYZ;
                            target.position = currentPos + posZ;
                        }
                    }
                    else if (currentPos.x > corners[0].x && currentPos.x < corners[2].x &&
                       currentPos.y > corners[0].y && currentPos.y < corners[2].y)
                    {
                        currentPos -= distanceXYZ;
                        target.position = currentPos + posZ;
                    }
                    else if (target.name != "Photo")
                    {
                        GameObject.Destroy(target.gameObject);
                        target = null;
                    }
                }
                else
                {
                    target.position = currentPos + posZ;
                }
            }
        }

        //detect two finger touch
        if (Input.touchCount >= 2)
        {
            float newDistance = Vector3.Distance(Input.touches[0].position, Input.touches[1].position);
            if (distance <= 1 && distance > -1)
            {
                distance = newDistance;
            }
            else if (newDistance - distance > scaleSensitivity)
            {
                scaleDelta += scaleUnit;
                distance = newDistance;
            }
            else if (newDistance - distance < -scaleSensitivity)
            {
                scaleDelta -= scaleUnit;
                distance = newDistance;
            }
            else
            {
                scaleDelta = 0;
            }
            // Growth stops once x scale exceeds 2.5, and shrinking stops below 0.3. The check uses
            // the scale before multiplying, so one step can pass a bound slightly.
            if (target.localScale.x > 2.5f && scaleDelta > 0 || target.localScale.x < 0.3f && scaleDelta < 0)
            {

            }
            else
            {
                target.localScale *= 1 + scaleDelta;
            }
        }
        else
        {
            scaleDelta = 0;
            distance = 0;
        }

        // rotate
        if (Input.touchCount >= 2)
        {
            if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
            {
                Vector2 p0_p1 = Input.touches[1].position - Input.touches[0].position;
                Vector2 p0_p1_new = Input.touches[1].position + Input.touches[1].deltaPosition - (Input.touches[0].position + Input.touches[0].deltaPosition);
                if (!p0_p1_new.Equals(Vector2.zero))
                {
                    float angle = GetAngle(new Vector3(p0_p1.x, p0_p1.y), new Vector3(p0_p1_new.x, p0_p1_new.y));
                    Debug.Log("angle: " + angle);
                    target.transform.Rotate(new Vector3(0, 0, angle));
                }
            }
        }
    }

    /// <summary>
    /// Returns the angle from a to b in degrees, signed by the turn about +z. For example, (1,0) to
    /// (0,1) gives a cross product of (0,0,1), so the result is +90.
    /// </summary>
    private float GetAngle(Vector3 a, Vector3 b)
    {
        Vector3 normal = new Vector3(0, 0, 1);

        float angle = Vector3.Angle(a, b);  //求出两向量之间的夹角
        float sign = Mathf.Sign(Vector3.Dot(normal.normalized, Vector3.Cross(a.normalized, b.normalized)));  //求出夹角的正负
        float signed_angle = angle * sign;
        return signed_angle;
    }
}
