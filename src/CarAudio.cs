/*
 * Plays engine, crash and pedestrian-hit sounds for a car. Each physics step it reads the speed
 * from the CarController on the same object, splits the 0..maxSpeed span into maxRange equal
 * bands, and sweeps the engine pitch from 0.8 up toward 1.5 inside each band, so the pitch rises
 * and falls like gear changes. Each collision contact point spawns a sound object that destroys
 * itself after three seconds.
 */
using UnityEngine;

public class CarAudio : MonoBehaviour {

	private const float minPitch = 0.8f;
	private const float maxPitch = 1.5f;
	private const float markWidth = 0.2f;

	public AudioSource carSound;
	public GameObject crashSound;
	public GameObject personHitSound;
	public GameObject skidSound;

	public Material skidMat;

	private bool hasScript;
	private int range;
	private int maxRange;

	void Awake(){
		range = 1;
		// Caches whether a CarController is present, so FixedUpdate only drives the engine sound
		// on controlled cars.
		if (GetComponent<CarController> () != null) {
			hasScript = true;
		} else {
			hasScript = false;
		}
	}

	void OnCollisionEnter (Collision other) {
		// One sound object is spawned per contact point, so a collision with several contacts
		// plays several overlapping sounds.
		for (int i = 0; i < other.contacts.Length; i++) {
			GameObject crashObj;
			if (other.transform.tag == "person") {
				crashObj = Instantiate (personHitSound, other.contacts [i].point, Quaternion.identity);
			} else {
				crashObj = Instantiate (crashSound, other.contacts [i].point, Quaternion.identity);
			}

			Destroy (crashObj, 3);
		}
	}

	void FixedUpdate () {
		if (hasScript) {
			Motor_Sound ();
		}
	}

	private void Motor_Sound()
	{
		float speed = Mathf.Abs(GetComponent<CarController> ().Get_Speed ());
		float maxSpeed = GetComponent<CarController> ().maxSpeed;
		maxRange = GetComponent<CarController> ().maxRange;

		// Band width is maxSpeed/maxRange. With maxSpeed 100 and maxRange 5 the band is 20, so a
		// speed of 45 gives int(2.25)+1 = band 3, capped at maxRange.
		range = Mathf.Min((int)(speed / (maxSpeed / maxRange)) + 1, maxRange);
		float sp = speed % (maxSpeed / maxRange);
		// Rises linearly from 0.8 at the start of a band toward 1.5 at its end; for speed 45 the
		// remainder is 5, so the pitch is 0.7/20*5+0.8 = 0.975.
		float pitch = 0.7f / (maxSpeed / maxRange) * sp + minPitch;
		if (speed == maxSpeed) {
			pitch = maxPitch;
		}
		carSound.pitch = pitch;
		if (!carSound.isPlaying)
			carSound.Play ();
	}

	/// <summary>
	/// Returns the band computed in the last Motor_Sound call, or 1 before any has run.
	/// </summary>
	public int Get_Range(){
		return range;
	}
}
