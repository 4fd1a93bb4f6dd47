/*
 * Marks a trigger box as water: BoatControl takes its top as the surface, rocks with these wave
 * settings and scales drag by waterDragFactor.
 */
using UnityEngine;

[RequireComponent (typeof(BoxCollider))]
public class FloatableWater : MonoBehaviour {
	public float waveFreq1 = 0f;
	public float waveXMotion1 = 0.08f;
	public float waveYMotion1 = 0.015f;
	public float waveFreq2 = 1.3f;
	public float waveXMotion2 = 0.025f;
	public float waveYMotion2 = 0.1f;
	public float waveFreq3 = 0.3f;
	public float waveXMotion3 = 0.125f;
	public float waveYMotion3 = 0.03f;
	public float waterDragFactor = 8.0f;

	void Start () {
		collider.isTrigger = true;
	}
}
