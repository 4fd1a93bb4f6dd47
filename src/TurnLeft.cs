/*
 * Passes each press and release of its object on to the shared TouchSteering as the left-turn
 * state.
 */
using UnityEngine;

public class TurnLeft : MonoBehaviour
{
	void OnPress (bool isDown)
	{
		TouchSteering.Instance.TurnLeft (isDown);
	}
}
