/*
 * A pointer click on this object is passed to EX_Function.instance's right cheat button handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RightButtonClick : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		EX_Function.instance.OnRightButtonCheatClick();
	}
}
