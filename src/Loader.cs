/*
 * Frees unused memory and assets, then two seconds later loads the scene whose index is in the
 * static levelToLoad, so that value must be set first.
 */
using UnityEngine;
using System.Collections;
using System;

public class Loader : MonoBehaviour
{
	public static int levelToLoad = 0;
	
	void Start ()
	{
		GC.Collect ();
		GC.WaitForPendingFinalizers ();
		Resources.UnloadUnusedAssets ();
		StartCoroutine (DelayedLoad ());
	}
	
	private IEnumerator DelayedLoad ()
	{
		yield return new WaitForSeconds (2);
		Application.LoadLevel (levelToLoad);
	}
}
