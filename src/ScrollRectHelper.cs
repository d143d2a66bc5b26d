/*
 * Slides a scroll view's content back to its left edge over a timed animation: ScrollToLeft snaps
 * the content so its right end shows, and Update shrinks the x offset toward zero each frame until
 * the timer runs out. The shared instance is created lazily on first access.
 */
using UnityEngine;
using DG.Tweening;

public class ScrollRectHelper : MonoBehaviour
{
    private static ScrollRectHelper _instance;
    public static ScrollRectHelper instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("[ScrollRectHelper]");
                _instance = go.AddComponent<ScrollRectHelper>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Scrolls to left.
    /// </summary>
    /// <param name="rect">Rect.</param>
    /// <param name="content">Content.</param>
    public void ScrollToLeft(RectTransform rect, RectTransform content)
    {
        Vector2 v = new Vector2(0, 0.5f);
        content.pivot = v;
        content.anchorMin = v;
        content.anchorMax = v;

        tempPos = content.anchoredPosition;
        // With the left-middle pivot, x = viewport width minus content width; an 800-wide view and
        // 2000-wide content give -1200.
        tempPos.x = rect.rect.width - content.rect.width;

        content.anchoredPosition = tempPos;
        scrollRect = rect;
        this.content = content;
        totalScrollTime = 1.5f;
        countTime = totalScrollTime;
        deltaPosX = tempPos.x;
        beginScroll = true;

        UIManager.instance.LockScreen(totalScrollTime - 0.5f);
    }

    float deltaPosX;

    float countTime;

    RectTransform scrollRect;

    RectTransform content;

    bool beginScroll = false;

    float totalScrollTime = 0.5f;

    Vector3 tempPos = Vector3.zero;

    #region unity

    // Update is called once per frame
    void Update()
    {
        if (beginScroll)
        {
            countTime -= Time.deltaTime;
            if (countTime > 0)
            {
                // Scales the already reduced offset again each frame, so it decays geometrically
                // toward 0 rather than linearly.
                tempPos.x = tempPos.x * countTime / totalScrollTime;
                content.anchoredPosition = tempPos;
            }
            else
            {
                beginScroll = false;
            }

        }
    }
    #endregion

}
