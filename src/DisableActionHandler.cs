/*
 * Invokes disableAction when a pointer presses its Selectable while that Selectable is not
 * interactable; presses on an interactable one do nothing here.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent (typeof (Selectable))]
public class DisableActionHandler : MonoBehaviour, IPointerDownHandler
{

	private Selectable selectableObject;
	public UnityEvent disableAction;

    void Awake()
    {
        selectableObject = GetComponent<Selectable>();
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        if (!selectableObject.interactable)
        {
            disableAction.Invoke();
        }
    }
}
