/*
 * Keeps one scene-persistent instance that holds settings, pause state and saved progress, and
 * loads that progress from player prefs in Awake. GameOver freezes time, disables touch steering,
 * records a win through SaveWonLevel and passes the result to the GUI controller. Pause and Resume
 * change time scale and steering together. Each scene load clears the flags and finds that scene's
 * tagged music source again.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : SingletonBehaviour<GameManager>
{
	public bool pause = false;
	public int selectedCar;
	public bool muteFX = false;
	public bool muteMusic = false;
	public bool buttonSteering = false;
	
	public bool win;
	
	public AudioSource music;

	public int lastWonLevel = 0;
	public int currentLevel = 0;
	
	/// <summary>
	/// Static, so a later copy created by a scene reload destroys itself and returns before it
	/// reads or writes prefs.
	/// </summary>
	static bool objCreated = false;
	public List<int> levelScores = new List<int> ();
	public List<float> levelTimes = new List<float> ();
	
	
	void Awake ()
	{
		if (!objCreated) {
			instance = this;
			DontDestroyOnLoad (instance);
			objCreated = true;
		} else {
			DestroyImmediate (gameObject);
			return;
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		lastWonLevel = PlayerPrefs.GetInt ("LastLevel");
		foreach (int s in PlayerPrefsX.GetIntArray("LevelScores")) {
			levelScores.Add (s);				
		}
		// Guarantees that index 0 exists when nothing was stored.
		if (levelScores.Count == 0) {
			levelScores.Add (0);
		}
		
		Chartboost.CBBinding.init ();
		Chartboost.CBBinding.cacheInterstitial ();
		Chartboost.CBBinding.cacheMoreApps ();

		foreach (float t in PlayerPrefsX.GetFloatArray("LevelTimes")) {	
			// Stored times are truncated to whole seconds here.
			levelTimes.Add ((int)t);	
		}
		
		if (levelTimes.Count == 0) {
			levelTimes.Add (0);
		}
		
		if (Application.loadedLevel == 0) {
			Chartboost.CBBinding.showInterstitial ();
		}

		CheckScoresIntegrity ();
		CheckLevelTimesIntegrity ();
	}
	
	void OnApplicationPause (bool pause)
	{
	}
	
	private void CheckLevelTimesIntegrity ()
	{
		// Pads with zeros until index lastWonLevel exists: lastWonLevel 3 with one entry adds
		// three zeros. The array is written back even when no padding was needed.
		if (lastWonLevel + 1 >= levelTimes.Count) {
			for (int i = levelTimes.Count; i <= lastWonLevel; i++) {
				levelTimes.Add (0);
			}
			PlayerPrefsX.SetFloatArray ("LevelTimes", levelTimes.ToArray ());
		}
	}
	
	private void CheckScoresIntegrity ()
	{
		if (lastWonLevel + 1 >= levelScores.Count) {
			for (int i = levelScores.Count; i <= lastWonLevel; i++) {
				levelScores.Add (0);
			}
			PlayerPrefsX.SetIntArray ("LevelScores", levelScores.ToArray ());
		}
	}
	
	void Start ()
	{
		music = GameObject.FindGameObjectWithTag ("music").GetComponent<AudioSource> ();
		music.mute = muteMusic;
		music.Play ();
	}
	
	public void Pause ()
	{
		pause = true;
		TouchSteering.Instance.enabled = false;
		Time.timeScale = 0;
	}
	
	public void SaveWonLevel (Timer timer)
	{
		// Unlocks at most one level per win and never past 10; winning level 5 with lastWonLevel 4
		// makes it 5.
		if (currentLevel > lastWonLevel && lastWonLevel < 10) {
			lastWonLevel++;
			PlayerPrefs.SetInt ("LastLevel", lastWonLevel);
		}
		
		if (levelScores.Count < currentLevel + 1) {
			levelScores.Add (timer.score);
		} else if (levelScores [currentLevel] < timer.score) {
			levelScores [currentLevel] = timer.score;
		}
		
		SaveLevelScores ();
		
		if (levelTimes.Count < currentLevel + 1) {
			levelTimes.Add (timer.guiTime);
		} else if (levelTimes [currentLevel] > timer.guiTime || levelTimes [currentLevel] == 0) {
			levelTimes [currentLevel] = timer.guiTime;
		}
		
		SaveLevelTimes ();
	}
	
	void SaveLevelScores ()
	{
		PlayerPrefsX.SetIntArray ("LevelScores", levelScores.ToArray ());	
	}
	
	void SaveLevelTimes ()
	{
		PlayerPrefsX.SetFloatArray ("LevelTimes", levelTimes.ToArray ());
	}
	
	public void Resume ()
	{
		pause = false;
		TouchSteering.Instance.enabled = true;
		Time.timeScale = 1;
	}
	
	public void MusicToggle ()
	{
		muteMusic = !muteMusic;
		music.mute = muteMusic;
	}
	
	public void GameOver (bool win)
	{
		Time.timeScale = 0;
		TouchSteering.Instance.enabled = false;
		this.win = win;
		if (win) {
			SaveWonLevel (GUIButtonsController.Instance.timer);
			Chartboost.CBBinding.showInterstitial ();
		} else {
			Chartboost.CBBinding.showInterstitial ();
		}
		GUIButtonsController.Instance.GameOver (win);
	}
	
	void OnLevelWasLoaded ()
	{
		pause = false;
		win = false;
		if (Application.loadedLevel != 11) {
			music = GameObject.FindGameObjectWithTag ("music").GetComponent<AudioSource> ();
			music.mute = muteMusic;
			music.Play ();
		}
		// Restores normal speed, since Pause and GameOver leave the time scale at 0 across a scene
		// change.
		Time.timeScale = 1;
	}
}
