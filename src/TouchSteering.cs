/*
 * Turns touches into a steerValue from -1 to 1 and a motorValue for the boat. Steering comes from
 * a drag-rotated wheel or from left and right buttons, as GameManager.buttonSteering chooses; a
 * throttle lever and a brake set the motor. Touches are hit-tested against tagged colliders, and
 * finger ids claim the wheel and the lever, so two fingers can work both at once. Enabling or
 * disabling the component shows or hides the matching controls, which GameManager relies on when
 * it pauses or ends a game.
 */
using UnityEngine;

public class TouchSteering : SingletonBehaviour<TouchSteering>
{
	public Transform steeringWheel;
	public Transform turnLeftButton;
	public Transform turnRightButton;
	public Transform motorButton;
	public Transform stopButton;
	
	public float maxAngle = 90;
	public bool buttonSteering;
	public float steerValue;
	
	public float motorValue;
	
	public float cameraRotation;
	
	private int direction;
	private Rect touchZone;
	private Vector2 wheelCenter;
	private Vector2 startPosition;
	private Vector2 lastPosition;
	private Vector2 touchPosition;
	private Vector2 relativePosition;
	private Vector2 desiredPosition;
	private Vector2 lastRelativePosition;
	private Vector2 tmpPosition;
	private bool steering = false;
	public float angle;
	private float rotationSpeed = 90;
	private float steeringWheelRotationSpeed = 3;
	private int activeTouch = -1;
	private int activeMotorTouch = -1;
	
	
	private Ray ray;
	private RaycastHit hit;
	
	public float buttonSteerValue;
	
	private CamSmoothFollow carCamera;
	private bool turnLeft = false;
	private bool turnRight = false;
	
	Transform motorGear;
	Transform motorGearValue;
	float motorPosition;
	
	void Start ()
	{
		// The wheel HUD's screen offset also serves as the wheel's center in normalized screen
		// coordinates.
		wheelCenter = steeringWheel.parent.GetComponent<HudElementController> ().ScreenPositionOffset;
		carCamera = FindObjectOfType (typeof(CamSmoothFollow)) as CamSmoothFollow;
		buttonSteering = GameManager.Instance.buttonSteering;
		motorGear = motorButton.Find ("Wajcha");
		motorGearValue = motorButton.Find ("WajchaValParent");
		UpdateMotorValue ();
	}
		
	public void ChangeToButtonSteering ()
	{
		buttonSteering = true;
	}
	
	public void ChangeToWheelSteering ()
	{
		buttonSteering = false;
	}
	
	/// <summary>
	/// isDown is true on press and false on release; pressing takes manual control of the camera
	/// from its current angle.
	/// </summary>
	public void TurnLeft (bool isDown)
	{
		carCamera.frontCarCamera = false;
		if (isDown) {
			cameraRotation = carCamera.wantedRotationAngle;
			carCamera.autoRotate = false;
			turnLeft = true;
		} else {
			turnLeft = false;		
		}
	}
	
	/// <summary>
	/// Mirrors TurnLeft, but holding it lowers cameraRotation instead.
	/// </summary>
	public void TurnRight (bool isDown)
	{
		carCamera.frontCarCamera = false;
		if (isDown) {
			cameraRotation = carCamera.wantedRotationAngle;
			carCamera.autoRotate = false;
			turnRight = true;
		} else {
			turnRight = false;	
		}
	}
	
	public void TurnAuto ()
	{
		carCamera.frontCarCamera = false;
		carCamera.autoRotate = true;
	}
	
	public void CarFrontCamera ()
	{
		carCamera.frontCarCamera = true;
	}

	void Update ()
	{
		if (buttonSteering) {
			steering = false;	
		}
		
		if (turnLeft) {
			cameraRotation += rotationSpeed * Time.deltaTime;
		}
		
		if (turnRight) {
			cameraRotation -= rotationSpeed * Time.deltaTime;
		}

		
		foreach (Touch touch in Input.touches) {
			// Only colliders within 3 units of the camera are hit.
			if (Physics.Raycast (Camera.main.ScreenPointToRay (touch.position), out hit, 3)) {
				if (hit.transform.tag == "breakPedal") {			
					motorPosition = 0;
				} else if (hit.transform.tag == "motorGear") {			
					// The lever is claimed by the first new touch that is not already steering the
					// wheel, and it then follows only that finger.
					if (activeMotorTouch == -1 && touch.fingerId != activeTouch && touch.phase == TouchPhase.Began) {
						activeMotorTouch = touch.fingerId;
					}
					if (activeMotorTouch == touch.fingerId) {
						motorPosition = touch.position.y;
						motorPosition = motorPosition / Camera.main.pixelHeight;
						motorPosition = motorPosition - 0.21f;
						// Maps touch height to -1..1 around 21% of screen height, with 12% for
						// full travel. A touch at 27% gives 0.5, and anything within 0.07 of
						// center counts as neutral.
						motorPosition = motorPosition / 0.12f;
						motorPosition = Mathf.Clamp (motorPosition, -1, 1);
						if (Mathf.Abs (motorPosition) <= 0.07f) {
							motorPosition = 0;					
						}
					}
				}
			
				if (buttonSteering) {
					if (hit.transform.tag == "turnLeft") {				
						steering = true;
						// At 3 per second, a button takes the steering from center to full lock in
						// a third of a second.
						buttonSteerValue -= steeringWheelRotationSpeed * Time.deltaTime;
						buttonSteerValue = Mathf.Clamp (buttonSteerValue, -1, 1);
					} else if (hit.transform.tag == "turnRight") {
						steering = true;
						buttonSteerValue += steeringWheelRotationSpeed * Time.deltaTime;
						buttonSteerValue = Mathf.Clamp (buttonSteerValue, -1, 1);		
					}
				}
			}
			if (activeMotorTouch == touch.fingerId) {
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					// Releasing the lever finger keeps motorPosition, so the throttle stays where
					// it was left.
					activeMotorTouch = -1;
				}
			}
		

			tmpPosition = touch.position;
			tmpPosition.x = tmpPosition.x / Camera.main.pixelWidth;
			tmpPosition.y = tmpPosition.y / Camera.main.pixelHeight;
			
			if (!buttonSteering) {
				// A wheel drag must start in the lower-left 60% by 60% of the screen while no
				// other finger holds the wheel.
				if (touch.phase == TouchPhase.Began && activeTouch == -1 && (tmpPosition.x < 0.6 & tmpPosition.y < 0.6)) {
					activeTouch = touch.fingerId;
					steering = true;
					startPosition = touch.position; // Intial Position  
					startPosition.x = startPosition.x / Camera.main.pixelWidth;
					startPosition.y = startPosition.y / Camera.main.pixelHeight;
					relativePosition = startPosition;
					lastRelativePosition = relativePosition;
					lastPosition = relativePosition - wheelCenter;
					direction = (int)AngleDir (lastPosition, relativePosition - wheelCenter, Vector3.forward);
				}
			
				if (touch.fingerId == activeTouch) {
					touchPosition = touch.position;
					relativePosition.x = touchPosition.x / Camera.main.pixelWidth;
					relativePosition.y = touchPosition.y / Camera.main.pixelHeight;
				}
			
				if (touch.fingerId == activeTouch) {							
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						activeTouch = -1;
						steering = false;
						direction = 0;
					}
				}
			}
		}
		
		if (Mathf.Abs (motorValue - motorPosition) >= 0.02f) {
			// Eases toward the lever, three times faster when the target magnitude is smaller, and
			// snaps to it once within 0.02.
			motorValue = Mathf.Lerp (motorValue, motorPosition, Time.deltaTime * ((Mathf.Abs (motorPosition) < Mathf.Abs (motorValue)) ? 3 : 1));
		} else {
			motorValue = motorPosition;
		}
		
		motorGear.localPosition = new Vector3 (motorGear.localPosition.x, motorPosition / 13, motorGear.localPosition.z);
		UpdateMotorValue ();
		
		if (!buttonSteering) {
			if (relativePosition.x < 0.6f && relativePosition.y < 0.6f && steering) {
				// Smooths the wheel vector toward the finger's vector from wheelCenter, then adds
				// or subtracts the angle swept. The sign comes from the previous and current
				// finger vectors.
				desiredPosition = Vector3.Slerp (lastPosition, relativePosition - wheelCenter, Time.deltaTime * 4);
				direction = (int)AngleDir (lastRelativePosition - wheelCenter, relativePosition - wheelCenter, Vector3.forward);
				if (direction == -1) {
					angle += Vector3.Angle (desiredPosition, lastPosition);
				} else if (direction == 1) {
					angle -= Vector3.Angle (desiredPosition, lastPosition);						
				}
				angle = Mathf.Clamp (angle, -maxAngle, maxAngle);
			
				// At the clamp, the wheel and steerValue keep their last values from below the
				// limit.
				if (Mathf.Abs (angle) < maxAngle) {
					steeringWheel.localRotation = Quaternion.Euler (0, angle, 0);
					steerValue = angle / maxAngle;
				}
			
				lastPosition = desiredPosition;
				lastRelativePosition = relativePosition;
			} else {
				if (Mathf.Abs (steerValue) > 0.1f) {
					// Without a drag, the wheel returns to center at 3 per second and snaps to 0
					// within 0.1. The angle follows, so the next drag starts from there.
					steerValue = steerValue - steeringWheelRotationSpeed * Time.deltaTime * Mathf.Sign (steerValue);
					steeringWheel.localRotation = Quaternion.Euler (0, steerValue * maxAngle, 0);
				} else {
					steeringWheel.localRotation = Quaternion.Euler (0, 0, 0);		
					steerValue = 0;
				}
				angle = steerValue * maxAngle;
			}
		} else {
			// steering was cleared at the top of Update, so the value recenters unless a turn
			// button was touched this frame.
			if (!steering) {
				if (Mathf.Abs (buttonSteerValue) > 0.1f) {
					buttonSteerValue = buttonSteerValue - steeringWheelRotationSpeed * Time.deltaTime * Mathf.Sign (buttonSteerValue);
				} else {
					buttonSteerValue = 0;	
				}				
			}
			steerValue = buttonSteerValue;
		}
	}
	
	void UpdateMotorValue ()
	{
		// Bar depth follows the throttle: green means forward, red means zero or reverse.
		motorGearValue.localScale = new Vector3 (motorGearValue.localScale.x, motorGearValue.localScale.y, -motorValue / 1.5f);
		if (motorValue > 0) {
			motorGearValue.GetChild (0).renderer.material.color = new Color (0.0f, 0.8f, 0.0f, 0.8f);
		} else {
			motorGearValue.GetChild (0).renderer.material.color = new Color (0.8f, 0.0f, 0.0f, 0.8f);					
		}
	}
	
	void OnDisable ()
	{		
		// Hides only the control set in use, plus the lever, and only while the game is playing.
		if (steeringWheel != null && Application.isPlaying) {
			buttonSteering = GameManager.Instance.buttonSteering;
			if (buttonSteering) {
				turnLeftButton.parent.gameObject.SetActive (false);
				turnRightButton.parent.gameObject.SetActive (false);
			} else {
				steeringWheel.parent.gameObject.SetActive (false);
			}
			
			motorButton.gameObject.SetActive (false);
		}
	}
	
	void OnEnable ()
	{
		if (steeringWheel != null) {
			buttonSteering = GameManager.Instance.buttonSteering;
			if (buttonSteering) {
				turnLeftButton.parent.gameObject.SetActive (true);
				turnRightButton.parent.gameObject.SetActive (true);
				steeringWheel.parent.gameObject.SetActive (false);
			} else {
				steeringWheel.parent.gameObject.SetActive (true);
				turnLeftButton.parent.gameObject.SetActive (false);
				turnRightButton.parent.gameObject.SetActive (false);
			}
			
			motorButton.gameObject.SetActive (true);
		}
	}
	
	/// <summary>
	/// Returns 1 when targetDir turns counterclockwise from fwd in screen x-y space, -1 when it
	/// turns clockwise, and 0 when they are parallel. Vector2 arguments become vectors with z = 0,
	/// so only the z of the cross product remains.
	/// </summary>
	private float AngleDir (Vector3 fwd, Vector3 targetDir, Vector3 up)
	{
		Vector3 perp = Vector3.Cross (fwd, targetDir);
		float dir = Vector3.Dot (perp, up);
	 
		if (dir > 0d) {
			return 1f;
		} else if (dir < 0d) {
			return -1f;
		} else {
			return 0f;
		}
	}
}
