// Stand-in for the PlayerPrefsX helper: arrays kept through PlayerPrefs as comma-separated text;
// a key never set reads as an empty array.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
	public static int[] GetIntArray (string key) { return Array.ConvertAll (Get (key), int.Parse); }
	public static float[] GetFloatArray (string key) { return Array.ConvertAll (Get (key), s => float.Parse (s, CultureInfo.InvariantCulture)); }
	public static void SetIntArray (string key, int[] values) { PlayerPrefs.SetString (key, string.Join (",", values)); }
	public static void SetFloatArray (string key, float[] values) { PlayerPrefs.SetString (key, string.Join (",", values.Select (v => v.ToString (CultureInfo.InvariantCulture)))); }
	static string[] Get (string key) { return PlayerPrefs.GetString (key, "").Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
}
