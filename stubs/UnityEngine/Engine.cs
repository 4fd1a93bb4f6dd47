// Stand-in for the Unity engine's player loop and services (UnityEngine): scenes, frames, time, touches,
// prefs and logging. The host gives the table of scenes and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		// Build index -> scene name and the host's builder for it.
		public static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>> ();
		public static int loadedLevel;
		public static string loadedLevelName;
		public static bool isPlaying = true;
		internal static bool building;
		static int next = -1;

		public static void LoadLevel (int index) { next = index; }
		public static void LoadLevel (string name) { next = scenes.FindIndex (s => s.Key == name); }

		// One frame of 0.02 s: a pending scene load, Start, the fixed steps with physics, Update,
		// coroutines and invokes, LateUpdate, then what was destroyed during the frame goes.
		public static void Frame ()
		{
			if (next >= 0) {
				Load (next);
			}
			float dt = 0.02f * Time.timeScale;
			Time.time += dt;
			Time.deltaTime = dt;
			foreach (Behaviour b in Running ().Where (b => !b.started)) {
				b.started = true;
				b.Send ("Start", null);
			}
			while (Time.fixedTime + 0.02f <= Time.time + 1e-4f) {
				Time.fixedTime += 0.02f;
				Time.deltaTime = 0.02f;
				Call ("FixedUpdate");
				Physics.Step (0.02f);
			}
			Time.deltaTime = dt;
			Call ("Update");
			MonoBehaviour.Tick ();
			Call ("LateUpdate");
			Object.DestroyDoomed ();
		}

		static void Load (int index)
		{
			next = -1;
			foreach (GameObject g in GameObject.all.Where (g => g.transform.parent == null && !g.keep).ToArray ()) {
				Object.DestroyImmediate (g);
			}
			bool first = loadedLevelName == null;
			loadedLevel = index;
			loadedLevelName = scenes [index].Key;
			building = true;
			scenes [index].Value ();
			building = false;
			Behaviour.Wake (GameObject.all.SelectMany (g => g.components.OfType<Behaviour> ()));
			// Unity sends no OnLevelWasLoaded for the first scene.
			foreach (GameObject g in first ? new GameObject[0] : GameObject.all.ToArray ()) {
				g.Send ("OnLevelWasLoaded", index);
			}
		}

		static IEnumerable<Behaviour> Running ()
		{
			return Object.FindObjectsOfType<Behaviour> ().Where (b => b.awoken && b.isActiveAndEnabled);
		}

		static void Call (string method)
		{
			foreach (Behaviour b in Running ()) {
				if (b.isActiveAndEnabled) {
					b.Send (method, null);
				}
			}
		}
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1;
		internal static float fixedTime;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	// Kept in PlayerPrefs.txt in the current folder, one key=value a line, written on every set.
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> prefs = File.Exists (file) ? File.ReadAllLines (file).Select (l => l.Split (new[] { '=' }, 2)).ToDictionary (p => p [0], p => p [1]) : new Dictionary<string, string> ();

		public static int GetInt (string key) { return int.Parse (GetString (key, "0")); }
		public static void SetInt (string key, int value) { SetString (key, value.ToString ()); }
		public static string GetString (string key, string defaultValue) { return prefs.ContainsKey (key) ? prefs [key] : defaultValue; }

		public static void SetString (string key, string value)
		{
			prefs [key] = value;
			File.WriteAllLines (file, prefs.Select (p => p.Key + "=" + p.Value));
		}
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
	}

	public static class Resources
	{
		public static void UnloadUnusedAssets () { }
	}

	public static class LayerMask
	{
		static string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "", "otoczenie" };

		public static int NameToLayer (string name) { return Array.IndexOf (names, name); }
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public enum PrimitiveType { Cube }

	public class RequireComponent : Attribute
	{
		public Type type;

		public RequireComponent (Type type) { this.type = type; }
	}

	public class ExecuteInEditMode : Attribute
	{
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu (string menu) { }
	}
}
