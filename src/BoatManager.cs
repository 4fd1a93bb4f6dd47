/*
 * Spawns the boat prefab chosen in GameManager at spawnArea, keeps its BoatControl, and hands it
 * to the camera before CamSmoothFollow.Start reads the target.
 */
using UnityEngine;

public class BoatManager : SingletonBehaviour<BoatManager> {
    public GameObject[] boats;
    public BoatControl currentBoat;

    public Transform spawnArea;
	
	void Awake () {
		GameObject go = Instantiate(boats[GameManager.Instance.selectedCar], spawnArea.position, spawnArea.rotation) as GameObject;
		currentBoat = go.GetComponent<BoatControl>();
        Camera.main.GetComponent<CamSmoothFollow>().target = go.transform;
	}
}
