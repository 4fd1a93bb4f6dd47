/*
 * Positions its transform either at a viewport anchor in front of the main camera or beside a
 * parent object's renderer bounds. It moves only when UpdateElement is called from elsewhere,
 * because its Unity callbacks are empty, and it also runs in edit mode.
 */
using UnityEngine;

[AddComponentMenu("Utilities/HudElementController")]
[ExecuteInEditMode]
public class HudElementController : MonoBehaviour
{
	public enum BorderPart
	{
		LeftBottom,
		LeftMiddle,
		LeftTop,
		TopMiddle,
		RightTop,
		RightMiddle,
		RightBottom,
		BottomMiddle,
	}
		
	public Transform ParentObject;
	public Vector3 ObjectRelativeOffset = Vector3.zero;
	public Vector3 ScreenPositionOffset = Vector3.zero;
	public float WidthScale = 1.0f;
	public float HeightScale = 1.0f;
	
	public bool IsHeightRelative;
	public bool IsWidthRelative;
	public bool IsScreenAligned;
	
	public float Zdistance = 0.8f;
	public BorderPart AlignPosition;
	public float ZdistanceOffset;
	
	public bool Updated;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
		
	void LateUpdate()
	{
	}
	
	public void UpdateElement()
	{
		// Replaces any inspector value, so the element sits just past the near clip plane, pushed
		// back by ZdistanceOffset.
		Zdistance = Camera.main.nearClipPlane + ZdistanceOffset;
		if (IsScreenAligned)
			transform.position = AlignToScreen();
		else if (ParentObject != null)
			transform.position = PinToObject();
	}
	
	Vector3 AlignToScreen()
	{
		Vector3 relative = Vector3.zero;
		switch (AlignPosition)
		{
		case BorderPart.LeftBottom:
			relative = new Vector3(0, 0, Zdistance);
			break;
		case BorderPart.LeftMiddle:
			relative = new Vector3(0, 0.5f, Zdistance);
			break;
		case BorderPart.LeftTop:
			relative = new Vector3(0, 1, Zdistance);
			break;
		case BorderPart.TopMiddle:
			relative = new Vector3(0.5f, 1, Zdistance);
			break;
		case BorderPart.RightTop:
			relative = new Vector3(1, 1, Zdistance);
			break;
		case BorderPart.RightMiddle:
			relative = new Vector3(1, 0.5f, Zdistance);
			break;
		case BorderPart.RightBottom:
			relative = new Vector3(1, 0, Zdistance);
			break;
		case BorderPart.BottomMiddle:
			relative = new Vector3(0.5f, 0.0f, Zdistance);
			break;
		}
		// The anchor is in viewport units from 0 to 1, with z as world distance, so RightMiddle
		// gives (1, 0.5, Zdistance). The offset is added in those same units.
		return Camera.main.ViewportToWorldPoint(relative + ScreenPositionOffset);
	}
	
	Vector3 PinToObject()
	{
		Vector3 globalBounds = ParentObject.position;
		if (ParentObject.renderer != null)
		{
			Bounds bounds = ParentObject.renderer.bounds;
			float width = bounds.size.x;
			float height = bounds.size.y;
			if (IsWidthRelative)
			{
				// Renderer bounds are world axis-aligned, so a renderer 2 units wide with
				// WidthScale 0.5 moves the point 1 unit along the parent's right.
				globalBounds += ParentObject.right * width * WidthScale;
			}
			if (IsHeightRelative)
			{
				globalBounds += ParentObject.up * height * HeightScale;
			}
		}
		// MultiplyVector applies this transform's rotation and scale to the offset but not its
		// position.
		return globalBounds + transform.localToWorldMatrix.MultiplyVector(ObjectRelativeOffset);
	}
}
