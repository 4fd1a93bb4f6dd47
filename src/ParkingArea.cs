/*
 * Scores each frame how well the boat is parked, from its distance to the area center and the
 * difference in heading. LateUpdate then drives the progress bar and ends the game as a win once
 * the score passes 75 and the boat is mostly stopped.
 */
using UnityEngine;

public class ParkingArea : MonoBehaviour
{
	private BoatControl car;
	Vector3 areaPosition {
		get { return new Vector3 (parkingAreaCenter.position.x, 0, parkingAreaCenter.position.z); }
	}
	public Transform parkingAreaCenter;
	
	public float minPosition = 0.5f;
	public float maxPosition = 6;
	public float minAngle = 3;
	public float maxAngle = 14;
	
	public int distanceAcc;
	public int angleAcc;
	public int totalAcc;
	float distanceSlope;
	float distanceOffset;
	float angleSlope;
	float angleOffset;
	
	Vector3 carPosition;
	
	float distance;
	public float angle;
	
	bool gameEnd = false;
	
	void Awake ()
	{
		// Both are linear maps onto 0 to 100. With the defaults, distance 3 gives about 54 and
		// angle 8 gives a penalty of about 45, so the total is 9.
		distanceSlope = 100 / (minPosition - maxPosition);
		distanceOffset = -distanceSlope * maxPosition;
		angleSlope = 100 / (maxAngle - minAngle);
		angleOffset = -angleSlope * minAngle;
	}
	
	void Start ()
	{
		car = FindObjectOfType (typeof(BoatControl)) as BoatControl;
	}
	
	void Update ()
	{
		if (car == null) {
			return;
		}
		// Measured one unit behind the boat's pivot and flattened onto the ground plane.
		carPosition = car.transform.position - car.transform.forward;
		carPosition.y = 0;
		distance = Vector3.Distance (carPosition, areaPosition);
		angle = Vector3.Angle (car.transform.forward, parkingAreaCenter.forward);
		
		distanceAcc = Mathf.Clamp ((int)(distanceSlope * distance + distanceOffset), 0, 100);
		angleAcc = Mathf.Clamp ((int)(angleSlope * angle + angleOffset), 0, 100);
		
		totalAcc = Mathf.Clamp (distanceAcc - angleAcc, 0, 100);
	}
	
	void LateUpdate ()
	{
		if (totalAcc > 25) {
			GUIButtonsController.Instance.UpdateProgressBar (totalAcc / 100f, car.currentSpeed, TouchSteering.Instance.motorValue > 0);
			
			if (totalAcc > 75) {
				GUIButtonsController.Instance.UpdateProgressBar (1, car.currentSpeed, TouchSteering.Instance.motorValue > 0);
				// gameEnd makes the win fire only once.
				if (!gameEnd && car.MostlyStopped ()) {
					gameEnd = true;
					GameManager.Instance.GameOver (true);
				}
			}
		} else {
			GUIButtonsController.Instance.DisableProgressBar ();
		}
	}
}
