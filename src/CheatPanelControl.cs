/*
 * On Start, registers this object with EX_Function.instance as the cheat panel.
 */
using UnityEngine;

public class CheatPanelControl : MonoBehaviour
{
	private void Start()
	{
		EX_Function.instance.SetCheatPanel(base.gameObject);
	}
}
