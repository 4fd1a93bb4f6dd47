using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;
	
	/// <summary>
	/// After a scene load the old object is destroyed, so the live one of the new scene is found.
	/// </summary>
	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType (typeof(T)) as T;
			}
			return instance;
		}
	}
}
