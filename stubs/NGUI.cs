// Stand-in for the NGUI user interface library: the widgets hold their state, UICamera the clicked object.
using UnityEngine;

public class UISprite : Behaviour
{
	public float fillAmount = 1;
}

public class UILabel : Behaviour
{
	public string text = "";
}

public static class UICamera
{
	public static GameObject selectedObject;
}
