/*
 * Forwards the button's press and release to TouchSteering.TurnRight.
 */
using UnityEngine;

public class TurnRight : MonoBehaviour
{
	void OnPress (bool isDown)
	{
		TouchSteering.Instance.TurnRight (isDown);
	}
}
