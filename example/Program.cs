// The start: does the host's part that Unity does for the game. It holds the scenes (built from the game's
// own classes, their fields set as a scene would), runs the frames, and takes a player's taps and touches
// as typed commands, one a line on standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Part = HudElementController.BorderPart;

static class Program
{
	/// <summary>
	/// Every object made by N, in the order made; each scene builder clears it first, and Show
	/// drops entries that compare equal to null (destroyed) before reading it.
	/// </summary>
	static List<GameObject> built = new List<GameObject> ();
	/// <summary>
	/// Per finger id, the touch the next frame will report: the "touch" command sets an entry and
	/// Frame ages or removes it afterwards.
	/// </summary>
	static Dictionary<int, Touch> touches = new Dictionary<int, Touch> ();

	static void Main ()
	{
		// Invariant culture keeps float.Parse of the commands and the number formats of Show on
		// '.' whatever the machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// The order of adding gives the build indices: menu is 0, level1 to level10 are 1 to 10,
		// loading is 11.
		Application.scenes.Add (new KeyValuePair<string, Action> ("menu", Menu));
		for (int i = 1; i <= 10; i++) {
			Application.scenes.Add (new KeyValuePair<string, Action> ("level" + i, Level));
		}
		Application.scenes.Add (new KeyValuePair<string, Action> ("loading", () => N ("Loader").AddComponent<Loader> ()));
		// LoadLevel only queues the index; the menu is built inside the Frame call that follows,
		// before any command is read.
		Application.LoadLevel (0);
		Frame ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			string[] w = line.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Any exception (a missing word, a bad number, an object not there) prints one line
			// and the loop goes on with the next line.
			try {
				Command (w);
			} catch (Exception) {
				Console.WriteLine ("cannot do: " + line);
			}
		}
	}

	static void Command (string[] w)
	{
		// An empty line falls into the "" case and returns without running a frame.
		switch (w.Length == 0 ? "" : w [0]) {
		case "":
			return;
		case "click":
			// "click Method [Object]": the optional third word sets UICamera.selectedObject; if
			// that name is not found, Named has printed so and the message is not sent, but the
			// frame still runs.
			UICamera.selectedObject = w.Length > 2 ? Named (w [2]) : null;
			if (w.Length < 3 || UICamera.selectedObject != null) {
				((Component)Object.FindObjectOfType (typeof(GUIButtonsController))).gameObject.SendMessage (w [1]);
			}
			break;
		// "press CamLeft" sends OnPress(true) to CamLeft, which reaches TurnLeft; "release" sends
		// false.
		case "press":
		case "release":
			GameObject g = Named (w [1]);
			if (g != null) {
				g.SendMessage ("OnPress", w [0] == "press");
			}
			break;
		// Coordinates are fractions of the screen: "touch 0 Began 0.5 0.25" puts finger 0 at half
		// the camera's pixel width and a quarter of its pixel height; it is reported in the frame
		// run at the end of this command.
		case "touch":
			touches [int.Parse (w [1])] = new Touch { fingerId = int.Parse (w [1]), phase = (TouchPhase)Enum.Parse (typeof(TouchPhase), w [2]),
				position = new Vector2 (float.Parse (w [3]) * Camera.main.pixelWidth, float.Parse (w [4]) * Camera.main.pixelHeight) };
			break;
		case "wait":
			// n frames of 0.02 s in all, the last one being the Frame at the end: "wait 1" gives
			// 49 here plus 1 = 50; a wait shorter than 0.03 s still runs one frame.
			for (int n = (int)Math.Round (float.Parse (w [1]) / 0.02f); n > 1; n--) {
				Frame ();
			}
			break;
		// Show returns without a frame so printing the state never moves the game on.
		case "show":
			Show ();
			return;
		default:
			Console.WriteLine ("unknown command: " + w [0]);
			return;
		}
		// Every command that reaches here ends with exactly one frame so its effect is visible to
		// the next command.
		Frame ();
	}

	/// <summary>
	/// Prints the name and returns null when GameObject.Find finds nothing; every caller checks for
	/// null.
	/// </summary>
	static GameObject Named (string name)
	{
		GameObject g = GameObject.Find (name);
		if (g == null) {
			Console.WriteLine ("unknown name: " + name);
		}
		return g;
	}

	// A touch stays as Stationary after its frame until its Ended frame.
	static void Frame ()
	{
		Input.touches = touches.Values.ToArray ();
		Application.Frame ();
		// Iterating the array just handed to Input, not the dictionary, is what lets the loop
		// remove and replace dictionary entries without breaking the enumeration.
		foreach (Touch t in Input.touches) {
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				touches.Remove (t.fingerId);
			} else {
				touches [t.fingerId] = new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary };
			}
		}
	}

	/// <summary>
	/// One line per part of the state; in the menu it stops after the game line because no
	/// TouchSteering exists, and the later lines read objects by the names Level gives them.
	/// </summary>
	static void Show ()
	{
		GameManager gm = GameManager.Instance;
		Func<IEnumerable<object>, string> join = items => string.Join (" ", items);
		Func<Vector3, string> v = p => string.Format ("({0:0.00}, {1:0.00}, {2:0.00})", p.x, p.y, p.z);
		built.RemoveAll (g => g == null);
		Console.WriteLine ("scene {0} {1}, timeScale {2}", Application.loadedLevel, Application.loadedLevelName, Time.timeScale);
		// Only panels active in the hierarchy are listed, so a panel under a hidden parent is left
		// out.
		Console.WriteLine ("panels: " + join (built.Where (g => g.activeInHierarchy && (g.name.StartsWith ("panel") || g.name == "preMainMenu")).Select (g => g.name)));
		Console.WriteLine ("labels: " + join (Object.FindObjectsOfType<UILabel> ().Where (l => l.enabled).Select (l => l.name + "=" + l.text)));
		Console.WriteLine ("sprites: " + join (built.Select (g => g.GetComponent<UISprite> ()).Where (s => s != null).Select (s => s.name + "=" + (s.enabled ? 1 : 0))));
		// Lock objects active by their own flag, printed by the number after "Lock": Lock7 prints
		// 7.
		Console.WriteLine ("locked: " + join (built.Where (g => g.name.StartsWith ("Lock") && g.activeSelf).Select (g => g.name.Substring (4))));
		GameObject bar = GameObject.Find ("progressBar");
		// The fill of the first UISprite found under the bar, which is progressBarValue as Level
		// builds it; "hidden" when Find returns nothing.
		Console.WriteLine ("progress: " + (bar ? bar.transform.GetComponentInChildren<UISprite> ().fillAmount.ToString ("0.00") : "hidden"));
		Console.WriteLine ("game: steering={0} car={1} level={2} muteMusic={3} muteFX={4} won={5} scores={6} times={7}", gm.buttonSteering ? "buttons" : "wheel",
			gm.selectedCar, gm.currentLevel, gm.muteMusic, gm.muteFX, gm.lastWonLevel, string.Join (",", gm.levelScores), string.Join (",", gm.levelTimes));
		TouchSteering s = Object.FindObjectOfType (typeof(TouchSteering)) as TouchSteering;
		if (s == null) {
			return;
		}
		// Which of wheel, left button and motor lever are active shows which steering mode the HUD
		// is in.
		Console.WriteLine ("controls: " + join (new[] { s.steeringWheel, s.turnLeftButton, s.motorButton }.Where (t => t.gameObject.activeInHierarchy).Select (t => t.name)));
		// The lever reading is Wajcha's local height; the bar is green when the renderer under
		// WajchaValParent has a green channel above zero.
		Console.WriteLine ("steering: motor={0:0.00} steer={1:0.00} wheel={2:0} lever={3:0.000} bar={4}", s.motorValue, s.steerValue, s.steeringWheel.localRotation.eulerAngles.y,
			s.motorButton.Find ("Wajcha").localPosition.y, s.motorButton.Find ("WajchaValParent").GetChild (0).renderer.material.color.g > 0 ? "green" : "red");
		BoatControl boat = BoatManager.Instance.currentBoat;
		Console.WriteLine ("boat: {0} at {1} heading {2:0} speed {3:0.00}{4}", boat.name, v (boat.transform.position), boat.transform.eulerAngles.y, boat.currentSpeed, boat.audio.mute ? " muted" : "");
		Console.WriteLine ("camera: at {0} heading {1:0}", v (Camera.main.transform.position), Camera.main.transform.eulerAngles.y);
		// Renderers whose shader is not "Diffuse" are the ones the game has switched to another
		// shader.
		Console.WriteLine ("see-through: " + join (built.Select (g => g.GetComponent<Renderer> ()).Where (r => r != null && r.material.shader.name != "Diffuse").Select (r => r.name)));
		// The parking marker is given in the camera's local space, so a positive z means it is in
		// front of the camera.
		Console.WriteLine ("checkpoint: {0}, buoy at {1:0.00}, parking marker in view at {2}", GameObject.Find ("Checkpoint") ? "shown" : "hidden",
			GameObject.Find ("Buoy").transform.position.y, v (Camera.main.transform.InverseTransformPoint (GameObject.Find ("ParkingMarker").transform.position)));
		Mesh mesh = GameObject.Find ("Bar").GetComponent<MeshFilter> ().mesh;
		Console.WriteLine ("bar mesh: vertices y {0}, uv y {1}", join (mesh.vertices.Select (p => (object)p.y)), join (mesh.uv.Select (p => (object)p.y)));
	}

	// Scene building: an object under a parent at a local position.
	static GameObject N (string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
	{
		GameObject g = new GameObject (name);
		built.Add (g);
		// worldPositionStays is false so that x, y and z below are local to the parent.
		g.transform.SetParent (parent != null ? parent.transform : null, false);
		g.transform.localPosition = new Vector3 (x, y, z);
		g.SetActive (active);
		return g;
	}

	static T C<T> (GameObject g) where T : Component { return g.AddComponent<T> (); }
	static UISprite Sprite (string name, GameObject parent) { return C<UISprite> (N (name, parent)); }
	static UILabel Label (string name, GameObject parent) { return C<UILabel> (N (name, parent)); }

	/// <summary>
	/// Size is in the object's local units; the object is returned so calls can be chained.
	/// </summary>
	static GameObject Box (GameObject g, float sx, float sy, float sz)
	{
		C<BoxCollider> (g).size = new Vector3 (sx, sy, sz);
		return g;
	}

	// A solid box with a renderer on a layer, scaled to its size.
	static GameObject Solid (string name, int layer, float x, float y, float z, float sx, float sy, float sz)
	{
		GameObject g = N (name, null, x, y, z);
		g.layer = layer;
		g.transform.localScale = new Vector3 (sx, sy, sz);
		C<BoxCollider> (g);
		C<Renderer> (g);
		return g;
	}

	// The scene's GUI with its panels (the first one shown) and both checkbox sets, and the scene's music.
	static GUIButtonsController Gui (bool inGame, params string[] panels)
	{
		GameObject gui = N ("GUI");
		GUIButtonsController b = C<GUIButtonsController> (gui);
		C<AudioSource> (gui);
		b.inGame = inGame;
		foreach (string panel in panels) {
			// Each panel name must match a public field of GUIButtonsController or GetField gives
			// null and this throws; only the first panel starts active.
			typeof(GUIButtonsController).GetField (panel).SetValue (b, N (panel, gui, active: panel == panels [0]));
		}
		foreach (string set in new[] { "", "Pause" }) {
			foreach (string box in new[] { "sfx", "music", "wheel", "button" }) {
				// Fields such as sfxCheckBox and sfxCheckBoxPause; this runs after the panel loop
				// because it reads panelOptions, and in the menu, which has no panelPause, both
				// sets go under panelOptions.
				typeof(GUIButtonsController).GetField (box + "CheckBox" + set).SetValue (b, Sprite (box + "CheckBox" + set, set == "" || inGame == false ? b.panelOptions : b.panelPause));
			}
		}
		// Tagged "music" so the scene's music source can be found by tag.
		C<AudioSource> (N ("music")).tag = "music";
		return b;
	}

	static void Menu ()
	{
		// The engine has already destroyed the last scene's root objects before calling a builder,
		// so only the list needs clearing.
		built.Clear ();
		C<GameManager> (N ("GameManager"));
		GUIButtonsController b = Gui (false, "preMainMenu", "panelFirstSteeringChoose", "panelChooseRide", "panelLevels", "panelOptions");
		for (int i = 1; i <= 3; i++) {
			N ("Ride" + i, b.panelChooseRide);
		}
		// Each Level i holds its number label, three star sprites and Lock i, the objects Show's
		// sprites and locked lines read.
		GameObject levels = N ("Levels", N ("Grid", b.panelLevels));
		for (int i = 1; i <= 10; i++) {
			GameObject level = N ("Level" + i, levels);
			Label ("LevelNumber" + i, level).text = i.ToString ();
			GameObject stars = N ("Stars" + i, level);
			for (int k = 1; k <= 3; k++) {
				Sprite ("L" + i + "Star" + k, stars);
			}
			N ("Lock" + i, level);
		}
		C<PlayHavenContentRequester> (N ("PHFreeGames"));
		C<PlayHavenContentRequester> (N ("PHFreeGamesBanner"));
	}

	static void Level ()
	{
		built.Clear ();
		// Tagged MainCamera so Camera.main finds it; touch positions are scaled by its pixel size.
		GameObject cam = N ("Main Camera", null, 0, 5.5f, -10);
		cam.tag = "MainCamera";
		C<Camera> (cam);
		C<CamSmoothFollow> (cam);
		// A 100-high box centred at y -50 has its top at y 0, the water level the boats sit on.
		C<FloatableWater> (Box (N ("Water", null, 0, -50, 0), 2000, 100, 2000));
		// The boats sit under an inactive parent so they stay inactive in the hierarchy until
		// BoatManager uses them through its boats array.
		GameObject prefabs = N ("Prefabs", active: false);
		BoatManager manager = C<BoatManager> (N ("BoatManager"));
		manager.boats = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			GameObject boat = manager.boats [i] = N ("Boat" + (i + 1), prefabs);
			BoatControl control = C<BoatControl> (boat);
			C<Rigidbody> (boat);
			C<AudioSource> (boat);
			// The hull collider reads control.size, so BoatControl must be added before it.
			Box (N ("Hull", boat), control.size.x, control.size.y, control.size.z);
			control.centerOfMass = N ("CenterOfMass", boat).transform;
			N ("Front", boat, 0, 1.5f, 4);
			control.engineSpume = C<ParticleSystem> (N ("Spume", boat)).transform;
			control.crashSound = C<AudioSource> (N ("CrashSound", boat));
		}
		manager.spawnArea = N ("Spawn", null, 0, 0.5f, 0).transform;
		GameObject park = N ("ParkingArea", null, 0, 0, 30);
		C<ParkingArea> (park).parkingAreaCenter = park.transform;
		// A 10 by 4 by 2 trigger across the course at z 10, found by its "checkpoint" tag.
		GameObject checkpoint = Box (N ("Checkpoint", null, 0, 0, 10), 10, 4, 2);
		checkpoint.tag = "checkpoint";
		checkpoint.GetComponent<BoxCollider> ().isTrigger = true;
		Solid ("Obstacle", 10, 12, 0, 20, 6, 4, 6);
		Box (N ("Rail", null, 0, 5, 15), 20, 1, 1).layer = LayerMask.NameToLayer ("otoczenie");
		Solid ("Bridge", LayerMask.NameToLayer ("otoczenie"), 0, 4, 15, 20, 1, 4);
		GameObject buoy = Solid ("Buoy", 0, -8, 0, 15, 1, 2, 1);
		C<Bobbing> (buoy);
		// A four-vertex quad; Show prints the y of its vertices and uv after MeshController has
		// worked on them.
		MeshFilter bar = C<MeshController> (N ("Bar", null, 0, -1, 30)).GetComponent<MeshFilter> ();
		bar.mesh.vertices = new[] { new Vector3 (0, 0, 0), new Vector3 (1, 1, 0), new Vector3 (1, 0, 0), new Vector3 (0, 1, 0) };
		bar.mesh.uv = new[] { new Vector2 (0, 0), new Vector2 (1, 1), new Vector2 (1, 0), new Vector2 (0, 1) };

		// The HUD faces the camera as the scene holds it; its elements sit at points of the screen, where the
		// editor (ExecuteInEditMode) placed them, so that those hidden at the start are placed too.
		GameObject hud = N ("HUD", null, 0, 5.5f, -9);
		hud.transform.localRotation = Quaternion.Euler (0, 180, 0);
		C<GUIPositionController> (hud);
		// Builds a screen-aligned element offset from a screen corner by fractions of the screen,
		// 0.5 in front of the HUD plane, placed at once by UpdateElement.
		Func<string, Part, float, float, GameObject> element = (name, part, x, y) => {
			HudElementController e = C<HudElementController> (N (name, hud));
			e.IsScreenAligned = true;
			e.AlignPosition = part;
			e.ScreenPositionOffset = new Vector3 (x, y, 0);
			e.ZdistanceOffset = 0.5f;
			e.UpdateElement ();
			return e.gameObject;
		};
		TouchSteering steering = C<TouchSteering> (N ("TouchSteering"));
		// The wheel sits at 0.2, between the left button at 0.1 and the right at 0.3.
		steering.steeringWheel = N ("Wheel", element ("WheelElement", Part.LeftBottom, 0.2f, 0.25f)).transform;
		steering.turnLeftButton = Box (N ("TurnLeftButton", element ("TurnLeftElement", Part.LeftBottom, 0.1f, 0.25f)), 0.1f, 0.1f, 0.01f).transform;
		steering.turnRightButton = Box (N ("TurnRightButton", element ("TurnRightElement", Part.LeftBottom, 0.3f, 0.25f)), 0.1f, 0.1f, 0.01f).transform;
		steering.turnLeftButton.tag = "turnLeft";
		steering.turnRightButton.tag = "turnRight";
		steering.motorButton = element ("MotorElement", Part.RightBottom, -0.1f, 0.21f).transform;
		// Show finds Wajcha and WajchaValParent by these names, so they must not be renamed.
		Box (N ("Wajcha", steering.motorButton.gameObject), 0.1f, 0.5f, 0.01f).tag = "motorGear";
		C<Renderer> (N ("BarFill", N ("WajchaValParent", steering.motorButton.gameObject)));
		steering.stopButton = Box (element ("BrakeElement", Part.RightBottom, -0.25f, 0.15f), 0.1f, 0.1f, 0.01f).transform;
		steering.stopButton.tag = "breakPedal";
		// The buoy marker follows the buoy with a height-relative placement; the parking marker
		// follows the parking area.
		HudElementController marker = C<HudElementController> (N ("BuoyMarker", hud));
		marker.ParentObject = buoy.transform;
		marker.IsHeightRelative = true;
		C<HudElementController> (N ("ParkingMarker", hud)).ParentObject = park.transform;

		// panelGame comes first so it is the panel shown when the level starts.
		GUIButtonsController b = Gui (true, "panelGame", "panelPause", "panelSummary", "panelSummaryFailed", "panelOptions");
		C<TurnLeft> (N ("CamLeft", b.panelGame));
		C<TurnRight> (N ("CamRight", b.panelGame));
		Timer timer = b.timer = C<Timer> (N ("Timer", b.panelGame));
		timer.timerMesh = Label ("TimerLabel", b.panelGame);
		timer.star1 = Sprite ("Star1", b.panelGame);
		timer.star2 = Sprite ("Star2", b.panelGame);
		timer.star3 = Sprite ("Star3", b.panelGame);
		// The progress bar starts inactive; Show reports it as hidden until it is found.
		b.progressBar = N ("progressBar", b.gameObject, active: false);
		b.progressBarValue = Sprite ("progressBarValue", b.progressBar);
		b.parkingSpeedLabel = Label ("parkingSpeedLabel", b.progressBar);
		b.parkingEngineWarning = Label ("parkingEngineWarning", b.progressBar);
		b.parkingEngineWarning.text = "STOP THE ENGINE";
		b.startGameLevelLabel = N ("startGameLevelLabel", b.gameObject);
		b.inGameLevelLabel = Label ("inGameLevelLabel", b.startGameLevelLabel);
		b.levelComplete = Label ("levelComplete", b.panelSummary);
		b.bestTime = Label ("bestTime", b.panelSummary);
		b.summaryTime = Label ("summaryTime", b.panelSummary);
		b.summaryStars = new[] { Sprite ("SummaryStar1", b.panelSummary), Sprite ("SummaryStar2", b.panelSummary), Sprite ("SummaryStar3", b.panelSummary) };
		b.failBestTime = Label ("failBestTime", b.panelSummaryFailed);
	}
}
