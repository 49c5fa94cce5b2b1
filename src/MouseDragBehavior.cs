/*
 * Lets the user drag a UI element with the pointer. OnBeginDrag records the starting pointer
 * position, and each OnDrag moves the RectTransform by the pointer movement since the previous
 * event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseDragBehavior : MonoBehaviour, IDragHandler, IBeginDragHandler
{
    private Vector2 lastMousePosition;

    public void OnBeginDrag(PointerEventData eventData)
    {
        lastMousePosition = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 currentMousePosition = eventData.position;
        Vector2 diff = currentMousePosition - lastMousePosition;
        RectTransform rectTransform = GetComponent<RectTransform>();

        // Adds the delta to the current position, then stores the new pointer position so the next
        // event adds only fresh movement. A 5-pixel pointer move shifts the element's position by
        // 5.
        rectTransform.position = rectTransform.position + new Vector3(diff.x, diff.y, 0);
        lastMousePosition = currentMousePosition;
    }

    private bool IsRectTransformInsideScreen(RectTransform rectTransform)
    {
        bool isInside = false;
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        int visibleCorners = 0;
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        foreach (Vector3 corner in corners)
        {
            if (rect.Contains(corner))
            {
                visibleCorners++;
            }
        }
        if (visibleCorners == 4)
        {
            isInside = true;
        }
        return isInside;
    }
}
