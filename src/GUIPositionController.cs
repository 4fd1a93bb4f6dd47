/*
 * Pins a GUI root one unit in front of the main camera, shifted by PositionOffset along the
 * camera's axes, and then parents it to the camera so it follows. Start first refreshes each child
 * HudElementController.
 */
using UnityEngine;

[ExecuteInEditMode()]
[AddComponentMenu("GUI/GUIPositionController")]
public class GUIPositionController : MonoBehaviour 
{
	public Vector3 PositionOffset = Vector3.zero;
	
	void Start () 
	{
		// Make sure GUI is placed in correct position.
		Vector3 v = Camera.main.transform.position;
		v += Camera.main.transform.forward;
		transform.position = v;
	
		// Update elements.
		HudElementController[] elements = GetComponentsInChildren<HudElementController>();
		foreach(HudElementController e in elements)
		{
			e.UpdateElement();	
		}
		
		SetControllerPosition();
	}
	
	void Update () 
	{ }
	
	public void SetControllerPosition()
	{
		UpdateController();
		transform.parent = Camera.main.transform;
	}
	
	/// <summary>
	/// Make sure GUI is placed in correct position.
	/// </summary>
	public void UpdateController()
	{
		if(Camera.main != null)
		{
			Vector3 v = Camera.main.transform.position;
			v += Camera.main.transform.forward;
			// A PositionOffset of (0.2, -0.1, 0) puts it 0.2 right of and 0.1 below the point one
			// unit ahead.
			v += PositionOffset.x * Camera.main.transform.right + 
				 PositionOffset.y * Camera.main.transform.up +
				 PositionOffset.z * Camera.main.transform.forward;
			transform.position = v;
			// Looking at a point behind itself turns the root's forward axis toward the camera.
			transform.LookAt(transform.position - Camera.main.transform.forward, Camera.main.transform.up);
		}
	}
}
