// Stand-in for Unity's EventTrigger: pointer down/up bindings that the inspector would hold.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerEvents : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Action Down;
	public Action Up;

	public void OnPointerDown(PointerEventData eventData) => Down?.Invoke();

	public void OnPointerUp(PointerEventData eventData) => Up?.Invoke();
}
