/*
 * Sets its game object active once, at Start, from the firmware version. It can require
 * long-message support and can exclude new boards.
 */
using UnityEngine;

public class ModuleVisibleFirmware : MonoBehaviour{

	public bool longMessage = true;
	public bool newBoard = true;

	void Start () {
		bool visible = true;
		if (longMessage) {
			visible &= RoboInterface.SupportLongMessage(RoboInterface.firmwareVersion);
		}
		if (!newBoard) {
			visible &= !RoboInterface.NewBoard(RoboInterface.firmwareVersion);
		}
		gameObject.SetActive(visible);
	}

}
