/*
 * Passes each pointer-down on this UI element to every registered listener, in the order they were
 * added. With no listeners, a press does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIInput : MonoBehaviour, IPointerDownHandler
{
    public List<Action<PointerEventData>> OnMouseDownListeners = new List<Action<PointerEventData>>();

    public void OnPointerDown(PointerEventData eventData)
    {
        foreach (var onMouseDownListener in OnMouseDownListeners)
        {
            onMouseDownListener(eventData);
        }
    }

    public void AddOnMouseDownListener(Action<PointerEventData> action)
    {
        OnMouseDownListeners.Add(action);
    }
}
