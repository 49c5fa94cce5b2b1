/*
 * Dialog base: Open and Close toggle the game object's active state; Update is empty.
 */
using UnityEngine;

internal abstract class BaseDialog : MonoBehaviour
{
    internal virtual void Open()
    {
        gameObject.SetActive(true);
    }

    internal virtual void Close()
    {
        gameObject.SetActive(false);
    }

    protected virtual void Update()
    {
    }
}
