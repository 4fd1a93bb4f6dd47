/*
 * Handles the button callbacks for the menu and in-game UI. It shows and hides panels, stores the
 * boat, level, steering and sound choices on GameManager, and loads scenes through the loading
 * scene with Loader.levelToLoad. backMenu remembers which panel Options hides and restores. Start
 * syncs the checkbox sprites with GameManager's stored settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIButtonsController : SingletonBehaviour<GUIButtonsController> {
    public GameObject panelGame;

    public GameObject preMainMenu;
    public GameObject panelChooseRide;
    public GameObject panelLevels;
    public GameObject panelOptions;
    public GameObject panelPause;
    public GameObject panelSummary;
    public GameObject panelSummaryFailed;
    public GameObject panelFirstSteeringChoose;

    public UISprite sfxCheckBox;
    public UISprite musicCheckBox;
    public UISprite wheelCheckBox;
    public UISprite buttonCheckBox;

    public UISprite sfxCheckBoxPause;
    public UISprite musicCheckBoxPause;
    public UISprite wheelCheckBoxPause;
    public UISprite buttonCheckBoxPause;

    public UILabel inGameLevelLabel;
    public GameObject startGameLevelLabel;

    public GameObject progressBar;
    public UISprite progressBarValue;

    public UILabel summaryTime;
    public UILabel bestTime;
    public UILabel parkingSpeedLabel;
    public UILabel parkingEngineWarning;

    public UISprite[] summaryStars;

    public Timer timer;

    public UILabel failBestTime;

    public UILabel levelComplete;

    /// <summary>
    /// This is the panel Options hides and OptionsBack shows again, so an earlier call must set it
    /// before Options is used.
    /// </summary>
    private GameObject backMenu;

    private static bool chooseBoatMenu = false;
    /// <summary>
    /// Static, so it keeps its value across scene loads.
    /// </summary>
    private static bool levelMenu = false;

    private AudioSource winSound;

    public bool inGame = true;

    void Start()
    {
        GameManager gameManager = GameManager.Instance;
        winSound = GetComponent<AudioSource>();
        if (inGame)
        {
            inGameLevelLabel.text = "LEVEL " + gameManager.currentLevel;
            // Invoked by name, so renaming DelayedLevelLabelRemove breaks the call; the level
            // label hides after 2 seconds.
            Invoke("DelayedLevelLabelRemove", 2);
        }
        else if (levelMenu)
        {
            // Back from a level to its selection, opened as SelectCar opens it.
            levelMenu = false;
            panelLevels.SetActive(true);
            PrepareLevelSelection();
            preMainMenu.SetActive(false);
            backMenu = panelLevels;
        }
        // Sprite visibility mirrors the stored flags: sfx and music show when muted, the wheel
        // sprite when button steering is set, and the button sprite otherwise.
        sfxCheckBox.enabled = sfxCheckBoxPause.enabled = gameManager.muteFX;
        musicCheckBox.enabled = musicCheckBoxPause.enabled = gameManager.muteMusic;
        wheelCheckBox.enabled = wheelCheckBoxPause.enabled = gameManager.buttonSteering;
        buttonCheckBox.enabled = buttonCheckBoxPause.enabled = !gameManager.buttonSteering;
    }

    public void UpdateProgressBar(float level, float currentSpeed, bool engineOn)
    {
        progressBar.SetActive(true);
        // level is the sprite's fill fraction, from 0 empty to 1 full; the engine warning shows
        // while engineOn is true.
        progressBarValue.fillAmount = level;
        parkingSpeedLabel.text = "Speed: " + currentSpeed.ToString("0.00") + " kn ( max 2kn )";
        if (engineOn)
        {
            parkingEngineWarning.enabled = true;
        }
        else
        {
            parkingEngineWarning.enabled = false;
        }
    }

    public void DisableProgressBar()
    {
        progressBar.SetActive(false);
    }

    public void StartMenu()
    {
        preMainMenu.SetActive(false);
        panelFirstSteeringChoose.SetActive(true);
    }

    public void FrontCarCamera()
    {
        TouchSteering.Instance.CarFrontCamera();
    }


    private void DelayedLevelLabelRemove()
    {
        startGameLevelLabel.SetActive(false);
    }

    public void GameOver(bool win)
    {
        panelGame.SetActive(false);
        if (!win) {
            if (GameManager.Instance.lastWonLevel >= GameManager.Instance.currentLevel) {
                // A stored best time is shown only for a level already won; 125 seconds is shown
                // as 02:05 SEC.
                failBestTime.text = string.Format("{0:00}:{1:00}", (int)GameManager.Instance.levelTimes[GameManager.Instance.currentLevel] / 60, (int)GameManager.Instance.levelTimes[GameManager.Instance.currentLevel] % 60) + " SEC";
            } else {
                failBestTime.text = "00:00 SEC";
            }
            panelSummaryFailed.SetActive(true);
            backMenu = panelSummaryFailed;
        } else {
            winSound.Play();
            levelComplete.text = "LEVEL " + GameManager.Instance.currentLevel + " COMPLETE";
            bestTime.text = string.Format("{0:00}:{1:00}", (int)GameManager.Instance.levelTimes[GameManager.Instance.currentLevel] / 60, (int)GameManager.Instance.levelTimes[GameManager.Instance.currentLevel] % 60) + " SEC";
            summaryTime.text = string.Format("{0:00}:{1:00}", timer.displayMinutes, timer.displaySeconds) + " SEC";
            // A star drops at each minute: under 60 seconds keeps three, 60 to 119 two, 120 to 179
            // one, 180 or more none.
            if (timer.guiTime >= 60) {
                summaryStars[2].enabled = false;
            }
	        if (timer.guiTime >= 120) {
                summaryStars[1].enabled = false;
	        }
	        if (timer.guiTime >= 180) {
                summaryStars[0].enabled = false;
	        }
            panelSummary.SetActive(true);
            backMenu = panelSummary;
        }
    }

    public void Pause()
    {
        panelGame.SetActive(false);
        panelPause.SetActive(true);
        backMenu = panelGame;
        GameManager.Instance.Pause();
    }

    public void Resume()
    {
        panelPause.SetActive(false);
        panelGame.SetActive(true);
        GameManager.Instance.Resume();
    }

    public void Retry()
    {
        // timeScale is global and survives a scene load, so it is reset to 1 before any reload.
        Time.timeScale = 1;
        if (GameManager.Instance.win)
        {
            // After a win, Retry moves to the next level, stopping at 10, through the loading
            // scene; after a loss it reloads the current scene.
            if (GameManager.Instance.currentLevel != 10)
            {
                GameManager.Instance.currentLevel++;
            }
            Loader.levelToLoad = GameManager.Instance.currentLevel;
            Application.LoadLevel("loading");
        }
        else
        {
            Application.LoadLevel(Application.loadedLevelName);
        }
    }

    public void ReallyRetry()
    {
        Time.timeScale = 1;
        Application.LoadLevel(Application.loadedLevelName);
    }

    public void SelectCar()
    {
        // The pressed button is identified by its position among its siblings, read from
        // UICamera.selectedObject.
        GameObject selected = UICamera.selectedObject;
        for (int i = 0; i < selected.transform.parent.childCount; i++)
        {
            if (selected.transform.parent.GetChild(i) == selected.transform)
            {
                // Button order maps to a boat index: child 0 picks boat 2, child 1 boat 0 and
                // child 2 boat 1; any other position keeps the previous choice.
                if (i == 2)
                {
                    GameManager.Instance.selectedCar = 1;
                }
                    
                if (i == 1)
                {
                    GameManager.Instance.selectedCar = 0;
                }
                    
                if (i == 0)
                {
                    GameManager.Instance.selectedCar = 2;
                }
                    
                break;
            }
        }
        panelLevels.SetActive(true);
        PrepareLevelSelection();
        panelChooseRide.SetActive(false);
        backMenu = panelLevels;
    }

    private void PrepareLevelSelection()
    {
        List<Transform> lastTransforms = new List<Transform>();

        int i = 1;
        foreach (Transform tr in panelLevels.transform.GetChild(0).Find("Levels"))
        {
            // Entries up to one past the last won level hide their child 2; with lastWonLevel 3,
            // levels 1 to 4 do and level 5 keeps it.
            if (i <= GameManager.Instance.lastWonLevel+1)
            {
                tr.GetChild(2).gameObject.SetActive(false);

            }
            // Child 1 of each entry holds that level's star sprites, which are trimmed below.
            lastTransforms.Add(tr.GetChild(1));
            i++;
        }
        int j = 1;
        foreach (Transform tr in lastTransforms)
        {

            for (int k = 0; k <= tr.childCount - 1; k++)
            {
                if (j <= GameManager.Instance.lastWonLevel)
                {
                    // levelScores is indexed from level 1: a won level with score 2 keeps stars 0
                    // and 1 and hides the rest, and an unwon level hides all of them.
                    if (k > GameManager.Instance.levelScores[j] - 1)
                    {
                        tr.GetChild(k).GetComponent<UISprite>().enabled = false;
                    }
                }
                else
                {
                    tr.GetChild(k).GetComponent<UISprite>().enabled = false;
                }
            }
            j++;
        }
    }

    public void ShowFreeGames()
    {
        // Sends a content-request message to an object found by name, which must exist in the
        // scene.
        GameObject.Find("PHFreeGames").SendMessage("RequestPlayHavenContent");
    }

    public void ShowFreeGamesBanner()
    {
        GameObject.Find("PHFreeGamesBanner").SendMessage("RequestPlayHavenContent");
    }

    public void SelectLevel()
    {
        GameObject selected = UICamera.selectedObject;
        int level = 0;
        for (int i = 0; i < selected.transform.parent.childCount; i++)
        {
            if (selected.transform.parent.GetChild(i) == selected.transform)
            {
                level = i;
                break;
            }
        }
        // Sibling index 0 is level 1; a level more than one past the last won level is ignored, so
        // with lastWonLevel 3, index 4 does nothing.
        level++;
        if (level > GameManager.Instance.lastWonLevel+1)
        {
            return;
        }
        GameManager.Instance.currentLevel = level;
        Loader.levelToLoad = level;
        Application.LoadLevel("loading");
    }

    public void BackFromLevelSelection()
    {
        panelLevels.SetActive(false);
        panelChooseRide.SetActive(true);
    }

    public void CameraAutoRotate()
    {
        TouchSteering.Instance.TurnAuto();
    }

    public void LoadMainMenu()
    {
        Loader.levelToLoad = 0;
        Application.LoadLevel("loading");
    }

    public void LoadMainMenuLevels()
    {
        // The menu scene's Start reads this flag after the load and opens level selection
        // directly.
        levelMenu = true;
        Loader.levelToLoad = 0;
        Application.LoadLevel("loading");
    }

    public void Options()
    {
        backMenu.SetActive(false);
        panelOptions.SetActive(true);
    }

    public void OptionsBack()
    {
        panelOptions.SetActive(false);
        backMenu.SetActive(true);
    }

    public void ButtonsSteering()
    {
        wheelCheckBox.enabled = wheelCheckBoxPause.enabled = true;
        buttonCheckBox.enabled = buttonCheckBoxPause.enabled = false;

        GameManager.Instance.buttonSteering = true;
        // TouchSteering is only switched outside scene 0, which LoadMainMenu loads.
        if (Application.loadedLevel != 0)
        {
            TouchSteering.Instance.ChangeToButtonSteering();
        }
    }

    public void WheelSteering()
    {
        wheelCheckBox.enabled = wheelCheckBoxPause.enabled = false;
        buttonCheckBox.enabled = buttonCheckBoxPause.enabled = true;

        GameManager.Instance.buttonSteering = false;

        if (Application.loadedLevel != 0)
        {
            TouchSteering.Instance.ChangeToWheelSteering();
        }
    }

    public void ButtonSteeringMenu()
    {
        // The first-run steering choice stores the setting, then moves on to boat selection.
        ButtonsSteering();
        panelFirstSteeringChoose.SetActive(false);
        panelChooseRide.SetActive(true);
    }

    public void WheelSteeringMenu()
    {
        WheelSteering();
        panelFirstSteeringChoose.SetActive(false);
        panelChooseRide.SetActive(true);
    }

    public void MusicToggle()
    {
        GameManager.Instance.MusicToggle();
        musicCheckBox.enabled = musicCheckBoxPause.enabled = GameManager.Instance.muteMusic;
    }

    public void EngineToggle()
    {

        // Flips muteFX and its checkbox sprites and, outside scene 0, the current boat's engine
        // sound.
        if (!GameManager.Instance.muteFX)
        {
            GameManager.Instance.muteFX = true;
            sfxCheckBox.enabled = sfxCheckBoxPause.enabled = true;
            if (Application.loadedLevel != 0)
            {
                BoatManager.Instance.currentBoat.SoundOff();
            }
        }
        else
        {
            sfxCheckBox.enabled = sfxCheckBoxPause.enabled = false;
            GameManager.Instance.muteFX = false;
            if (Application.loadedLevel != 0)
            {
                BoatManager.Instance.currentBoat.SoundOn();
            }
        }

    }
}
