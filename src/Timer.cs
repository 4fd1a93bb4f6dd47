using UnityEngine;

public class Timer : SingletonBehaviour<Timer>
{
	public UILabel timerMesh;
	public UISprite star1;
	public UISprite star2;
	public UISprite star3;
	public float guiTime;		//how many seconds since time started
	//number of whole seconds since time started:
	private int roundedSeconds;
	//corrected (wrapped-around) number of seconds to display:
	public int displaySeconds;
	//number of minutes to display:
	public int displayMinutes;
	
	public int score = 3;
	
	void Start ()
	{
		guiTime = 0.0f;	
	}
	
	void Update ()
	{
		guiTime += Time.deltaTime;
		// The cast truncates first, so CeilToInt has nothing to round; 59.9 s shows as 00:59.
		roundedSeconds = Mathf.CeilToInt ((int)guiTime);
		displaySeconds = roundedSeconds % 60;
		displayMinutes = roundedSeconds / 60;
		// Stars drop at 60, 120 and 180 seconds: score 3, 2, 1, then 0.
		if (guiTime >= 60) {
			star3.enabled = false;
			score = 2;
		}
		if (guiTime >= 120) {
			star2.enabled = false;
			score = 1;
		}
		if (guiTime >= 180) {
			star1.enabled = false;
			score = 0;							
		}
		timerMesh.text = string.Format ("{0:00}:{1:00}", displayMinutes, displaySeconds);
	}
}
