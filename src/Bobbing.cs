/*
 * Bobs the object around its start height on a sine wave: bob 0.1 at 0.2 Hz gives ±0.1 units every
 * 5 seconds, and random time jitter puts copies out of step.
 */
using UnityEngine;

public class Bobbing : MonoBehaviour {
	public float bob = 0.1f;
	public float bobFrequency = 0.2f;
	private float elapsed;
	private float seaLevel;
	private Vector3 position;
	
	void Start () {
		seaLevel = transform.position.y;
	}

	void Update () {
		elapsed += Time.deltaTime + Random.Range(0f, 0.009f);
		position = transform.position;
		position.y = seaLevel + bob * Mathf.Sin(elapsed * bobFrequency * Mathf.PI * 2);
		transform.position = position;
	}
}
