/*
 * Simulates a boat floating and driven on water with a Rigidbody. Each physics step, FixedUpdate
 * uses the water volume that OnTriggerStay stored. It applies buoyancy, thrust, drag and rudder
 * torque, then clears that water, so forces stop once contact ends. Throttle and steering come
 * from TouchSteering, and sound settings and game over go through GameManager.
 */
using UnityEngine;

public class BoatControl : MonoBehaviour {
	public Transform centerOfMass;
	
	// Boat/Water Interaction props
	public float mass = 3000.0f;
	public float engineForce = 10000.0f;
	public float rudder = 40.0f;
	public float propellerTurningAngle = 20f;
	public Vector3 drag = new Vector3(6.0f, 4.0f, 0.2f);
	public float angularDrag = 0.8f;
	public float cogY = -0.5f;
	public Vector3 size = new Vector3(3, 3, 10);
	public float volume = 9000;
	public Transform engineSpume;
	
	float rpmPitch;
	FloatableWater waterSurface;
	public float currentSpeed;
	float motor;
	float steer;
	public AudioSource crashSound;
	
	
	void Start () {
		// Any existing Rigidbody is replaced by a fresh one, so mass, drag and center of mass
		// always come from these fields.
		if (rigidbody) {
			DestroyImmediate(rigidbody);
		}
		
		gameObject.AddComponent<Rigidbody>();
		rigidbody.mass = mass;
		rigidbody.angularDrag = angularDrag;
		rigidbody.centerOfMass = new Vector3(centerOfMass.localPosition.x, cogY, centerOfMass.localPosition.z);
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		audio.mute = GameManager.Instance.muteFX;
		audio.loop = true;
		audio.Play();
		
		if (GetComponentInChildren<Collider>() == null) {
			Debug.Log("The Boat needs a collider to float on the water!");
		}			
	}
	
	public void SoundOn() {
		audio.mute = false;
	}
	
	public void SoundOff() {
		audio.mute = true;
	}
	
	// Water physics
	void FixedUpdate () {
		if (waterSurface == null) {
			return;
		}
		motor = 0;
		steer = 0;
		steer = Mathf.Clamp(TouchSteering.Instance.steerValue, -1.0f, 1.0f);
		motor = Mathf.Clamp(TouchSteering.Instance.motorValue, -1.0f, 1.0f);
		
	    // water level
		float waterLevel = waterSurface.collider.bounds.max.y;
		
		// relative position from water level
		float diff = transform.position.y - waterLevel;
		
		// height submerged (clamp. max float height = size.y)
		float submergedRatio = Mathf.Clamp01((-diff + 0.5f * size.y) / size.y);
		
		// submergedRatio runs from 0, with the hull centre half its height above water, to 1, half
		// below. Buoyancy matches weight when the ratio equals mass/volume, 3000/9000 = 1/3, so
		// with size.y 3 the centre settles 0.5 above the surface.
		Vector3 waveMotion;
		// The buoyancy point moves toward the lower end of a tilted hull, giving a righting
		// torque: forward.y 0.1 with size.z 10 shifts it 0.5 units aft.
		Vector3 relativePoint = transform.TransformPoint(-new Vector3(
				transform.right.y * size.x * 0.5f, 0f, 
				transform.forward.y * size.z * 0.5f ));
		// Three sine terms slide that point sideways over time so the hull rocks; a frequency of 0
		// makes its term zero.
		waveMotion.x = waterSurface.waveXMotion1 * Mathf.Sin(waterSurface.waveFreq1 * Time.time) +
						waterSurface.waveXMotion2 * Mathf.Sin(waterSurface.waveFreq2 * Time.time) +
							waterSurface.waveXMotion3 * Mathf.Sin(waterSurface.waveFreq3 * Time.time);
		waveMotion.z = waterSurface.waveYMotion1 * Mathf.Sin(waterSurface.waveFreq1 * Time.time) +
						waterSurface.waveYMotion2 * Mathf.Sin(waterSurface.waveFreq2 * Time.time) +
							waterSurface.waveYMotion3 * Mathf.Sin(waterSurface.waveFreq3 * Time.time);
		relativePoint.x += waveMotion.x;
		relativePoint.z += waveMotion.z;
		
		// bouyance force
	    rigidbody.AddForceAtPosition(- volume * submergedRatio * Physics.gravity, relativePoint);
		
		// engine
		Vector3 enginePos = new Vector3(0.0f, -size.y*0.5f, -size.z*0.5f);
		Vector3 engineWorldPos = transform.TransformPoint(enginePos);
		if (engineWorldPos.y < waterLevel) {
			float rad = steer * propellerTurningAngle / 180.0f * Mathf.PI;
			Vector3 propellerDir = transform.forward * Mathf.Cos(rad) - transform.right * Mathf.Sin(rad);
			float mp = 1f;
			// Thrust triples when throttle opposes forward travel, so braking bites harder: full
			// throttle is 2500 N, or 7500 N against the motion, with the defaults.
			if (Mathf.Sign(Vector3.Dot(rigidbody.velocity, transform.forward)) != Mathf.Sign(motor) || Mathf.Approximately(motor, 0f)) {
				mp = 3f;
			}
			rigidbody.AddForceAtPosition(propellerDir * engineForce * motor * 0.25f * mp, engineWorldPos);
			
			if (engineSpume != null) {
				engineSpume.position = engineWorldPos;
				engineSpume.position = new Vector3(engineSpume.position.x, waterLevel+0.3f, engineSpume.position.z);
				// The spume sits 0.3 above the water at the engine, points against the thrust and
				// emits 100 particles per second at full throttle.
				engineSpume.rotation = Quaternion.LookRotation(-transform.forward * Mathf.Sign(motor));
				engineSpume.particleSystem.emissionRate = Mathf.Abs(motor) * 100.0f;
				engineSpume.particleSystem.startSpeed = (rigidbody.velocity*0.5f*motor).magnitude;
				engineSpume.particleSystem.Play();
			}
		}
		
		
		
		// slow velocity
		Vector3 localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
		// Drag is scaled per local axis and again by speed, so it grows with the square of speed;
		// the submerged factor runs from 1 out of the water to 8 fully under at the default
		// waterDragFactor.
		Vector3 localForce = -Vector3.Scale(localVelocity, drag);
		float forwardness = (Mathf.Abs(transform.forward.y) * size.z*0.5f) + (Mathf.Abs(transform.up.y) * size.y*0.5f);
		Vector3 dragPoint = new Vector3(transform.position.x, waterLevel-forwardness, transform.position.z);
		rigidbody.AddForceAtPosition(transform.TransformDirection(localForce) * rigidbody.velocity.magnitude * (1f + submergedRatio * (waterSurface.waterDragFactor-1f)), dragPoint);
		rigidbody.AddForce(transform.TransformDirection(localForce)*500.0f);
		
		// rudders
		currentSpeed = Vector3.Dot(rigidbody.velocity, transform.forward);
		// Speed is clamped to at least 2.5 so the boat still turns when stopped or reversing; cogY
		// -0.5 times -60 gives 30, so full steer at 2.5 yields 2.5*40*30 = 3000.
		rigidbody.AddTorque(transform.up * Mathf.Clamp(currentSpeed, 2.5f, 100.0f) * rudder * steer * cogY * -60.0f);
		
		audio.volume = 0.3f + Mathf.Abs(motor);
		rpmPitch = Mathf.Lerp(rpmPitch, Mathf.Abs(motor), Time.deltaTime * 0.4f);
		audio.pitch = 0.3f + 0.7f*rpmPitch;

		// Clearing here means the next step applies nothing unless a trigger callback sets the
		// water again.
		waterSurface = null;
	}
	
	public bool MostlyStopped() {
		return (motor == 0 && Vector3.Dot(rigidbody.velocity, transform.forward) <= 2);
	}
	
	void OnTriggerStay (Collider coll) {
		if (coll.GetComponent<FloatableWater>() != null) {
			waterSurface = coll.GetComponent<FloatableWater>();
		}
	}
	
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "checkpoint" || other.tag == "checkpoin")
        {
            other.gameObject.SetActive(false);
        }
    }
	
	void  OnCollisionEnter(Collision collision)  {
		// Touching an object on layer 10 or 11 ends the run as a loss.
		if (collision.gameObject.layer == 10 || collision.gameObject.layer == 11) {
			crashSound.Play();
			GameManager.Instance.GameOver(false);
		}
	}
}
