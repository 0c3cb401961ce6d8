/*
 * Fires the sibling CustomButton's onClick on press, not release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HoldToPlay : MonoBehaviour, IPointerDownHandler
{
	public void OnPointerDown(PointerEventData eventData) {
		GetComponent<CustomButton>().onClick.Invoke();
	}
}
