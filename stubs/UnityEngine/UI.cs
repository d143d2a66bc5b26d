// Stand-in for Unity's UI: events, the EventSystem and the uGUI widgets the screens use (grid layout only, no drawing).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
    }

    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public bool isOn;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only flips isOn, with no onValueChanged and no toggle group, where Unity's Toggle
            // raises onValueChanged on each change.
            if (interactable && isActiveAndEnabled) isOn = !isOn;
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Sprite overrideSprite;
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Scrollbar : Selectable
    {
        public float size;
    }

    // Its own rect is the viewport; each frame a move of the content raises onValueChanged with the normalized position.
    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : Events.UnityEvent<Vector2> { }

        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        Vector3 lastMin, lastMax;

        /// <summary>
        /// Unity's ScrollRect also drags, clamps and scrolls with inertia; here the content moves
        /// only when other code sets it.
        /// </summary>
        void Update()
        {
            if (content == null) return;
            Vector3[] v = new Vector3[4], c = new Vector3[4];
            GetComponent<RectTransform>().GetWorldCorners(v);
            content.GetWorldCorners(c);
            if (c[0] == lastMin && c[2] == lastMax) return;
            lastMin = c[0];
            lastMax = c[2];
            onValueChanged.Invoke(new Vector2(Normalized(v[0].x, v[2].x, c[0].x, c[2].x), Normalized(v[0].y, v[2].y, c[0].y, c[2].y)));
        }

        // 0 with the content's low end shown, 1 with its high end; a content no bigger than the view gives 0 or 1.
        static float Normalized(float viewMin, float viewMax, float contentMin, float contentMax)
        {
            float range = (contentMax - contentMin) - (viewMax - viewMin);
            if (range <= 0.0001f) return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / range;
        }
    }

    // Each frame puts the active children in cells from the upper-left corner, left to right, as many to a row as fit.
    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;

        /// <summary>
        /// Lays out every frame from Update, with no padding, start corner, child alignment or
        /// constraint, all of which Unity's GridLayoutGroup offers.
        /// </summary>
        void Update()
        {
            float stepX = cellSize.x + spacing.x, stepY = cellSize.y + spacing.y;
            int perRow = Math.Max(1, (int)((GetComponent<RectTransform>().rect.width + spacing.x + 0.001f) / stepX));
            int i = 0;
            for (int n = 0; n < transform.childCount; n++)
            {
                RectTransform cell = (RectTransform)transform.GetChild(n);
                if (!cell.gameObject.activeSelf) continue;
                cell.anchorMin = cell.anchorMax = new Vector2(0, 1);
                cell.sizeDelta = cellSize;
                cell.anchoredPosition = new Vector2(i % perRow * stepX + cellSize.x * cell.pivot.x, -(i / perRow * stepY + cellSize.y * (1 - cell.pivot.y)));
                i++;
            }
        }
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
