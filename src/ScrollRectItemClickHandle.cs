using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on each item of a scroll strip: reports clicks, shows the lock while the item is not bought
/// and opens the store when the screen refuses a click on a locked item.
/// </summary>
public class ScrollRectItemClickHandle : MonoBehaviour, IPointerClickHandler
{
    public UnityAction<Transform> onClickItem;
    // Set by the screen when it refuses a click (item partly hidden or locked); handled in Update.
    public bool clicked;

    private bool hasLock;
    private ItemType type;
    private int index;

    public void InitLock(ItemType type, int index)
    {
        this.type = type;
        this.index = index;
        hasLock = true;
        RefreshLock();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClickItem != null)
        {
            onClickItem(transform);
        }
    }

    void Update()
    {
        // Checked every frame so a purchase unlocks the item.
        RefreshLock();
        if (clicked)
        {
            clicked = false;
            if (IsLocked())
            {
                UIManager.ShowShoppingUI(FindPopupCanvas());
            }
        }
    }

    private bool IsLocked()
    {
        return hasLock && !IapManager.instance.CheckRights(type, index);
    }

    private void RefreshLock()
    {
        Transform lockTf = transform.Find("Lock");
        bool locked = IsLocked();
        if (lockTf != null && lockTf.gameObject.activeSelf != locked)
        {
            lockTf.gameObject.SetActive(locked);
        }
    }

    // The screens keep "popupCanvas" beside them, so walk up until a parent holds it.
    private Transform FindPopupCanvas()
    {
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            Transform popupCanvas = parent.Find("popupCanvas");
            if (popupCanvas != null)
            {
                return popupCanvas;
            }
        }
        return null;
    }
}
