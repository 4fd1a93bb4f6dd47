using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Each test runs the example as a player would, in a fresh folder, and reads what its show command prints.
public class GameTests
{
	const string Levels = "click StartMenu; click WheelSteeringMenu; click SelectCar Ride1; ";
	/// <summary>
	/// The 2.5 s wait outlasts the loading scene, which the loading test finds still up after 1.9 s
	/// and gone after 2.1 s.
	/// </summary>
	const string Level1 = Levels + "click SelectLevel Level1; wait 2.5; ";
	/// <summary>
	/// A tap high on the lever gives full throttle; the lever test maps height 0.09 to full
	/// reverse, 0.27 to half and 0.215 to the dead zone.
	/// </summary>
	const string Throttle = "touch 1 Began 0.9 0.33; touch 1 Ended 0.9 0.33; ";
	const string Brake = "touch 2 Began 0.75 0.15; touch 2 Ended 0.75 0.15; ";
	/// <summary>
	/// Park prints two show blocks, so tests that index lines after it must count both.
	/// </summary>
	const string Park = Throttle + "wait 4; " + Brake + "wait 10; show; wait 10; show; ";
	// A finger turning clockwise about the wheel's centre, from above it to below it.
	static readonly string Wheel = "touch 3 Began 0.2 0.45; " + string.Concat (Enumerable.Range (1, 12).Select (i => string.Format (CultureInfo.InvariantCulture,
		"touch 3 Moved {0:0.000} {1:0.000}; ", 0.2 + 0.2 * Math.Cos ((90 - 15 * i) * Math.PI / 180), 0.25 + 0.2 * Math.Sin ((90 - 15 * i) * Math.PI / 180))));
	/// <summary>
	/// The second touch is never ended, so it stays held through the 5 s wait.
	/// </summary>
	const string Crash = "touch 1 Began 0.9 0.33; touch 1 Ended 0.9 0.33; wait 4; touch 2 Began 0.3 0.25; wait 5; show; ";

	static string Run (string script, string prefs = null, string dir = null)
	{
		// A fresh folder keeps one test's PlayerPrefs.txt from reaching another; passing dir lets
		// several runs share saved progress.
		dir = dir ?? Directory.CreateTempSubdirectory ().FullName;
		if (prefs != null) {
			File.WriteAllText (Path.Combine (dir, "PlayerPrefs.txt"), prefs);
		}
		ProcessStartInfo start = new ProcessStartInfo ("dotnet", Path.Combine (AppContext.BaseDirectory, "Example.dll")) {
			WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true
		};
		using (Process p = Process.Start (start)) {
			// Each "; " becomes a line break, giving one command per line.
			p.StandardInput.Write (script.Replace ("; ", "\n") + "\n");
			// Closing input marks the end of the script, so the example can finish and exit.
			p.StandardInput.Close ();
			// Output is drained before waiting for exit, or a full output pipe could stall both
			// processes.
			string output = p.StandardOutput.ReadToEnd ();
			p.WaitForExit ();
			return output;
		}
	}

	// The n-th line that starts with prefix (counted from the end when n is negative).
	static string Line (string output, string prefix, int n = -1)
	{
		string[] lines = output.Split ('\n').Where (l => l.StartsWith (prefix)).ToArray ();
		// -1 is the last match; an index past the matches throws.
		return lines [n < 0 ? lines.Length + n : n];
	}

	static float Number (string line, string name)
	{
		// The separators =, :, space and ( after the name are skipped before the signed number:
		// "speed=3.40" gives 3.4 and "at (0.12, ..." gives 0.12. An empty name takes the first
		// number in the text.
		return float.Parse (Regex.Match (line, Regex.Escape (name) + @"[=: (]*(-?[\d.]+)").Groups [1].Value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void StartLoadsPadsAndSavesProgress ()
	{
		string dir = Directory.CreateTempSubdirectory ().FullName;
		// LevelScores holds a single value here; it is padded to LastLevel + 1 entries, 3 for
		// LastLevel=2, and written back padded.
		string o = Run ("show", "LastLevel=2\nLevelScores=3\n", dir);
		Assert.Contains ("Chartboost showInterstitial", o);
		Assert.Contains ("audio: music", o);
		Assert.Contains ("won=2 scores=3,0,0 times=0,0,0", o);
		string prefs = File.ReadAllText (Path.Combine (dir, "PlayerPrefs.txt"));
		Assert.Contains ("LevelScores=3,0,0", prefs);
		Assert.Contains ("LevelTimes=0,0,0", prefs);
	}

	[Fact]
	public void StartMenuShowsSteeringChoice ()
	{
		Assert.Equal ("panels: panelFirstSteeringChoose", Line (Run ("click StartMenu; show"), "panels"));
	}

	[Fact]
	public void ChoosingSteeringSetsItAndBothCheckboxSets ()
	{
		string o = Run ("click StartMenu; click ButtonSteeringMenu; show");
		Assert.Contains ("steering=buttons", o);
		Assert.Equal ("panels: panelChooseRide", Line (o, "panels"));
		Assert.Contains ("wheelCheckBox=1 buttonCheckBox=0 ", o);
		Assert.Contains ("wheelCheckBoxPause=1 buttonCheckBoxPause=0 ", o);
	}

	[Fact]
	public void RideButtonsChooseBoatsAndLevelsShowLocksAndStars ()
	{
		string o = Run (Levels + "show; click BackFromLevelSelection; show; "
			+ "click SelectCar Ride2; show; click BackFromLevelSelection; click SelectCar Ride3; show", "LastLevel=1\nLevelScores=0,2\n");
		Assert.Contains ("car=2", Line (o, "game", 0));
		Assert.Contains ("car=0", Line (o, "game", 2));
		Assert.Contains ("car=1", Line (o, "game", 3));
		Assert.Equal ("panels: panelLevels", Line (o, "panels", 0));
		Assert.Equal ("panels: panelChooseRide", Line (o, "panels", 1));
		Assert.Equal ("locked: 3 4 5 6 7 8 9 10", Line (o, "locked", 0));
		Assert.Contains ("L1Star1=1 L1Star2=1 L1Star3=0 L2Star1=0 L2Star2=0 L2Star3=0", o);
	}

	[Fact]
	public void LockedLevelIsIgnoredAndChosenOneLoadsThroughLoading ()
	{
		string o = Run (Levels + "click SelectLevel Level2; show; "
			+ "click SelectLevel Level1; show; wait 1.9; show; wait 0.2; show");
		Assert.StartsWith ("scene 0 menu", Line (o, "scene", 0));
		Assert.StartsWith ("scene 11 loading", Line (o, "scene", 1));
		Assert.StartsWith ("scene 11 loading", Line (o, "scene", 2));
		Assert.StartsWith ("scene 1 level1", Line (o, "scene", 3));
		Assert.Contains ("level=1", Line (o, "game"));
	}

	[Fact]
	public void LevelStartsWithBoatCameraHudLabelAndMusic ()
	{
		string o = Run (Level1 + "show; wait 2; show");
		Assert.Contains ("boat: Boat3(Clone) at (", Line (o, "boat"));
		Assert.InRange (Number (Line (o, "camera", 0), "at"), -0.5f, 0.5f);
		// Negative zero is folded so the marker position compares whichever sign it prints with.
		Assert.EndsWith ("parking marker in view at (0.00, -5.50, 40.00)", Line (o, "checkpoint").Replace ("-0.00", "0.00"));
		Assert.Contains ("inGameLevelLabel=LEVEL 1", Line (o, "labels", 0));
		Assert.DoesNotContain ("inGameLevelLabel", Line (o, "labels", 1));
		Assert.Equal ("controls: Wheel MotorElement", Line (o, "controls"));
		// Music starts once in the menu and once more in the level.
		Assert.Equal (2, Regex.Matches (o, "audio: music\n").Count);
	}

	[Fact]
	public void LeverMapsTouchHeightWithDeadZoneAndBrakeStops ()
	{
		string o = Run (Level1 + Throttle + "wait 5; show; touch 1 Began 0.9 0.09; touch 1 Ended 0.9 0.09; wait 8; show; "
			+ "touch 1 Began 0.9 0.27; touch 1 Ended 0.9 0.27; wait 8; show; touch 1 Began 0.9 0.215; touch 1 Ended 0.9 0.215; show; " + Brake + "wait 3; show; "
			+ "touch 1 Began 0.9 0.33; touch 1 Moved 0.6 0.33; touch 1 Ended 0.6 0.33; touch 2 Began 0.9 0.09; touch 2 Ended 0.9 0.09; show");
		Assert.Contains ("motor=1.00 steer=0.00 wheel=0 lever=0.077 bar=green", Line (o, "steering", 0));
		Assert.Contains ("motor=-1.00 steer=0.00 wheel=0 lever=-0.077 bar=red", Line (o, "steering", 1));
		Assert.Contains ("motor=0.50 steer=0.00 wheel=0 lever=0.038 bar=green", Line (o, "steering", 2));
		Assert.Contains ("lever=0.000", Line (o, "steering", 3));
		Assert.Contains ("motor=0.00 steer=0.00 wheel=0 lever=0.000 bar=red", Line (o, "steering", 4));
		// A finger that slid off the lever before lifting leaves it free for the next one.
		Assert.Contains ("lever=-0.077", Line (o, "steering", 5));
	}

	[Fact]
	public void WheelFollowsFingerAndReturns ()
	{
		string o = Run (Level1 + Wheel + "show; touch 3 Ended 0.2 0.05; wait 1; show");
		Assert.InRange (Number (Line (o, "steering", 0), "steer"), 0.3f, 1);
		// Precision 0 compares after rounding to whole degrees, so the wheel turns 90 degrees per
		// unit of steering.
		Assert.Equal (Number (Line (o, "steering", 0), "steer") * 90, Number (Line (o, "steering", 0), "wheel"), 0);
		Assert.Contains ("steer=0.00 wheel=0 ", Line (o, "steering", 1));
	}

	[Fact]
	public void TurnButtonsRampSteeringAndRelease ()
	{
		string o = Run ("click StartMenu; click ButtonSteeringMenu; click SelectCar Ride1; click SelectLevel Level1; wait 2.5; "
			+ "touch 4 Began 0.1 0.25; wait 0.5; show; touch 4 Ended 0.1 0.25; wait 0.5; show");
		Assert.Equal ("controls: TurnLeftButton MotorElement", Line (o, "controls"));
		Assert.Contains ("steer=-1.00", Line (o, "steering", 0));
		Assert.Contains ("steer=0.00", Line (o, "steering", 1));
	}

	[Fact]
	public void BoatFloatsDrivesAndTurns ()
	{
		string o = Run (Level1 + "wait 3; show; " + Throttle + "wait 4; show; " + Wheel + "wait 3; show");
		// The leading space keeps "at" from matching inside "Boat3", which would read 3.
		Assert.InRange (Number (Line (o, "boat", 0), " at"), -0.1f, 0.1f);
		// The second comma-separated field is the y of the position, read by the empty name as its
		// first number.
		Assert.InRange (Number (Line (o, "boat", 0).Split (',') [1], ""), 0.3f, 0.7f);
		Assert.InRange (Number (Line (o, "boat", 1), "speed"), 1.5f, 5);
		Assert.InRange (Number (Line (o, "boat", 2), "heading"), 10, 120);
	}

	[Fact]
	public void CameraFollowsTurnsShowsFrontAndSeesThroughBridge ()
	{
		string o = Run (Level1 + Throttle + "wait 9; show; press CamLeft; wait 1; release CamLeft; wait 2; show; "
			+ "press CamRight; wait 2; release CamRight; wait 2; show; click FrontCarCamera; show; click CameraAutoRotate; wait 3; show");
		Assert.Contains ("see-through: Bridge", Line (o, "see-through", 0));
		Assert.Equal ("see-through: ", Line (o, "see-through", 1));
		Assert.DoesNotContain ("Exception", o);
		Assert.InRange (Number (Line (o, "camera", 1), "heading"), 80, 95);
		Assert.InRange (Number (Line (o, "camera", 2), "heading"), 260, 275);
		float boatY = float.Parse (Line (o, "boat", 3).Split (',') [1], CultureInfo.InvariantCulture);
		// The front camera sits 1.3 to 1.7 above the boat.
		Assert.InRange (float.Parse (Line (o, "camera", 3).Split (',') [1], CultureInfo.InvariantCulture) - boatY, 1.3f, 1.7f);
		// Modulo 358 folds headings just under 360 onto small values: 359 gives 1, while 3 stays
		// 3.
		Assert.InRange (Number (Line (o, "camera", 4), "heading") % 358, 0, 4);
	}

	[Fact]
	public void CheckpointIsHiddenWhenPassed ()
	{
		string o = Run (Level1 + Throttle + "wait 1; show; wait 6; show");
		Assert.StartsWith ("checkpoint: shown", Line (o, "checkpoint", 0));
		Assert.StartsWith ("checkpoint: hidden", Line (o, "checkpoint", 1));
	}

	[Fact]
	public void CrashLosesLevelWithNoBestTimeAndRetryReloadsIt ()
	{
		string o = Run (Level1 + "click ButtonsSteering; click Pause; click Resume; " + Crash + "click Retry; wait 0.1; show");
		Assert.Contains ("audio: CrashSound", o);
		Assert.Equal ("panels: panelSummaryFailed", Line (o, "panels", 0));
		Assert.Equal ("labels: failBestTime=00:00 SEC", Line (o, "labels", 0));
		Assert.StartsWith ("scene 1 level1, timeScale 1", Line (o, "scene"));
		Assert.Equal ("panels: panelGame", Line (o, "panels"));
	}

	[Fact]
	public void CrashInWonLevelShowsItsBestTime ()
	{
		string o = Run (Level1 + "click ButtonsSteering; click Pause; click Resume; " + Crash, "LastLevel=1\nLevelTimes=0,75\n");
		// A stored best of 75 seconds shows as 01:15.
		Assert.Equal ("labels: failBestTime=01:15 SEC", Line (o, "labels"));
	}

	[Fact]
	public void ParkingShowsProgressThenWinsOnce ()
	{
		string o = Run (Level1 + Throttle + "wait 4; " + Brake + "wait 10; show; touch 1 Began 0.9 0.33; show; touch 1 Ended 0.9 0.33; "
			+ Brake + "wait 10; show; wait 2; show");
		Assert.Contains ("parkingSpeedLabel=Speed: 1.", Line (o, "labels", 0));
		Assert.DoesNotContain ("parkingEngineWarning", Line (o, "labels", 0));
		Assert.Contains ("parkingEngineWarning=STOP THE ENGINE", Line (o, "labels", 1));
		Assert.InRange (Number (Line (o, "progress", 0), "progress"), 0.26f, 0.75f);
		Assert.Equal ("panels: panelSummary", Line (o, "panels"));
		Assert.Equal ("progress: 1.00", Line (o, "progress"));
		// The win sound plays only once, though the level stays up two more seconds.
		Assert.Equal (1, Regex.Matches (o, "audio: GUI").Count);
	}

	[Fact]
	public void TimerCountsAndDropsStarsAtOneTwoAndThreeMinutes ()
	{
		// The shows fall at 59, 61, 121 and 181 seconds, just inside and just past each minute.
		string o = Run (Level1 + "wait 59; show; wait 2; show; wait 60; show; wait 60; show");
		Assert.Contains ("TimerLabel=00:59", Line (o, "labels", 0));
		Assert.Contains ("Star1=1 Star2=1 Star3=1", Line (o, "sprites", 0));
		Assert.Contains ("TimerLabel=01:01", Line (o, "labels", 1));
		Assert.Contains ("Star1=1 Star2=1 Star3=0", Line (o, "sprites", 1));
		Assert.Contains ("Star1=1 Star2=0 Star3=0", Line (o, "sprites", 2));
		Assert.Contains ("Star1=0 Star2=0 Star3=0", Line (o, "sprites", 3));
	}

	[Fact]
	public void WinSavesProgressAndShowsSummary ()
	{
		string o = Run (Level1 + Park);
		Assert.Contains ("audio: GUI", o);
		// The stored time keeps its fraction, 15.88, while the labels cut it to 00:15.
		Assert.Contains ("won=1 scores=0,3 times=0,15.88", Line (o, "game"));
		Assert.EndsWith ("levelComplete=LEVEL 1 COMPLETE bestTime=00:15 SEC summaryTime=00:15 SEC", Line (o, "labels"));
		Assert.Contains ("SummaryStar1=1 SummaryStar2=1 SummaryStar3=1", o);
	}

	[Fact]
	public void RetryAfterWinLoadsNextLevelAndReallyRetryReloads ()
	{
		string o = Run (Level1 + Park + "click Retry; wait 2.5; show; click Pause; click ReallyRetry; wait 0.1; show");
		Assert.StartsWith ("scene 2 level2, timeScale 1", Line (o, "scene", 2));
		Assert.Contains ("level=2", Line (o, "game", 2));
		Assert.StartsWith ("scene 2 level2, timeScale 1", Line (o, "scene", 3));
		Assert.Equal ("panels: panelGame", Line (o, "panels"));
	}

	[Fact]
	public void WinOnLastLevelKeepsBestAndRetryReplaysIt ()
	{
		string o = Run (Levels + "click SelectLevel Level10; wait 2.5; " + Park + "click Retry; wait 2.5; show",
			"LastLevel=10\nLevelScores=0,3,3,3,3,3,3,3,3,3,2\nLevelTimes=0,9,9,9,9,9,9,9,9,9,5\n");
		Assert.Contains ("won=10 scores=0,3,3,3,3,3,3,3,3,3,3 times=0,9,9,9,9,9,9,9,9,9,5", Line (o, "game", 1));
		// Retry after winning the last level reloads that level rather than moving on.
		Assert.StartsWith ("scene 10 level10", Line (o, "scene"));
	}

	[Fact]
	public void PauseStopsTimeAndHidesControlsUntilResume ()
	{
		string o = Run (Level1 + "click Pause; show; click Resume; show");
		Assert.StartsWith ("scene 1 level1, timeScale 0", Line (o, "scene", 0));
		Assert.Equal ("panels: panelPause", Line (o, "panels", 0));
		Assert.Equal ("controls: ", Line (o, "controls", 0));
		Assert.StartsWith ("scene 1 level1, timeScale 1", Line (o, "scene", 1));
		Assert.Equal ("panels: panelGame", Line (o, "panels", 1));
		Assert.Equal ("controls: Wheel MotorElement", Line (o, "controls", 1));
	}

	[Fact]
	public void OptionsGoBackAndSoundTogglesCarryIntoLevel ()
	{
		string o = Run (Levels + "click Options; show; click MusicToggle; click OptionsBack; show; "
			+ "click SelectLevel Level1; wait 2.5; click Pause; click Options; click EngineToggle; show; click OptionsBack; show");
		Assert.Equal ("panels: panelOptions", Line (o, "panels", 0));
		Assert.Equal ("panels: panelLevels", Line (o, "panels", 1));
		Assert.Contains ("audio: music (muted)", o);
		Assert.Contains ("muteMusic=True muteFX=True", Line (o, "game", 2));
		Assert.Contains ("sfxCheckBox=1 musicCheckBox=1 wheelCheckBox=0 buttonCheckBox=1 sfxCheckBoxPause=1 musicCheckBoxPause=1 ", Line (o, "sprites", 2));
		Assert.EndsWith (" muted", Line (o, "boat", 0));
		Assert.StartsWith ("panels: panelGame", Line (o, "panels", 3));
	}

	[Fact]
	public void SteeringSwitchesInLevel ()
	{
		string o = Run (Level1 + "click ButtonsSteering; " + Wheel + "show; click WheelSteering; " + Wheel + "show");
		Assert.Contains ("steering=buttons", Line (o, "game", 0));
		Assert.Contains ("wheelCheckBox=1 buttonCheckBox=0 sfxCheckBoxPause=0 musicCheckBoxPause=0 wheelCheckBoxPause=1 buttonCheckBoxPause=0", Line (o, "sprites", 0));
		Assert.Contains ("steer=0.00", Line (o, "steering", 0));
		Assert.Contains ("steering=wheel", Line (o, "game", 1));
		Assert.Contains ("wheelCheckBox=0 buttonCheckBox=1 ", Line (o, "sprites", 1));
		Assert.InRange (Number (Line (o, "steering", 1), "steer"), 0.3f, 1);
	}

	[Fact]
	public void BackToMenuAndToLevelSelection ()
	{
		string o = Run (Level1 + "click LoadMainMenuLevels; wait 2.5; show; click SelectLevel Level1; wait 2.5; click LoadMainMenu; wait 2.5; show",
			"LastLevel=1\nLevelScores=0,2\n");
		Assert.StartsWith ("scene 0 menu", Line (o, "scene", 0));
		Assert.Equal ("panels: panelLevels", Line (o, "panels", 0));
		Assert.Equal ("locked: 3 4 5 6 7 8 9 10", Line (o, "locked", 0));
		Assert.Contains ("L1Star1=1 L1Star2=1 L1Star3=0 L2Star1=0", Line (o, "sprites", 0));
		Assert.StartsWith ("scene 0 menu", Line (o, "scene", 1));
		Assert.Equal ("panels: preMainMenu", Line (o, "panels", 1));
	}

	[Fact]
	public void FreeGamesAskThePlayHavenStandIn ()
	{
		string o = Run ("click ShowFreeGames; click ShowFreeGamesBanner");
		Assert.Contains ("PlayHaven content for PHFreeGames:", o);
		Assert.Contains ("PlayHaven content for PHFreeGamesBanner:", o);
	}

	[Fact]
	public void ProgressIsReadBackAfterRestart ()
	{
		string dir = Directory.CreateTempSubdirectory ().FullName;
		Run (Level1 + Park, null, dir);
		// The second run reads the file the first one saved; "times=0,15" also matches a stored
		// 15.88.
		Assert.Contains ("won=1 scores=0,3 times=0,15", Line (Run ("show", null, dir), "game"));
	}

	[Fact]
	public void BuoyBobsAboutItsStartingHeight ()
	{
		string o = Run (Level1 + "show; wait 1.2; show");
		float first = Number (Line (o, "checkpoint", 0), "buoy at"), second = Number (Line (o, "checkpoint", 1), "buoy at");
		// The two shows 1.2 s apart must differ, so the buoy moves, yet both stay within 0.1 of
		// zero.
		Assert.NotEqual (first, second);
		Assert.InRange (first, -0.1f, 0.1f);
		Assert.InRange (second, -0.1f, 0.1f);
	}

	[Fact]
	public void BarMeshStartsStretchedToRatioOne ()
	{
		Assert.Equal ("bar mesh: vertices y 0 2 1 1, uv y 0 2 1 1", Line (Run (Level1 + "show"), "bar mesh"));
	}
}
