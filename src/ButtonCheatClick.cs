using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonCheatClick : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		// Forwards the click to EX_Function, which toggles the cheat panel.
		EX_Function.instance.EnableCheat();
	}
}
