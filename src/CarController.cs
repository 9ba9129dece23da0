/*
 * Drives the player car through wheel colliders grouped in axles. Each physics step it reads
 * keyboard axes, lets nonzero touch input override them, then per axle sets steering, motor torque
 * capped by forward and reverse speed limits, and brake torque whenever input opposes motion or
 * the car is stopped. An isStationed latch keeps braking until the input is released. The signed
 * speed in km/h it caches is read by the audio and camera scripts through Get_Speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarController : MonoBehaviour
{
    public List<AxleInfo> axleInfos;                   // the information about each individual axle

	public float maxMotorTorque;                       // maximum torque the motor can apply to wheel
    public float maxSteeringAngle;                     // maximum steer angle the wheel can have

    /// <summary>
    /// Brake torque applied to braking axles while isStationed holds.
    /// </summary>
    public float brake;

	public int maxSpeed;							// maximum speed
	public int maxRange;							// the maximum for the range

	private int speed;

	/// <summary>
	/// Braking latch: set when braking starts and cleared only once motor input returns to zero.
	/// </summary>
	private bool isStationed;

	/// <summary>
	/// Touch acceleration input; any nonzero value replaces the keyboard vertical axis.
	/// </summary>
	public int accelerationMobile;

	public GameObject btnForward;
	public GameObject btnBack;

	void Awake()
    {
		accelerationMobile = 0;
		// Requires a "Canvas" object whose first child is the back button and second the forward
		// button.
		Transform parent = GameObject.Find ("Canvas").transform;
		btnBack = parent.GetChild (0).gameObject;
		btnForward = parent.GetChild (1).gameObject;
    }

    // crucial code for moving the wheels
    public void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
        // Assumes the wheel mesh is the collider's first child; a collider without children is
        // left alone.
        if (collider.transform.childCount == 0)
        {
            return;
        }

        Transform visualWheel = collider.transform.GetChild(0);

        Vector3 position;
        Quaternion rotation;
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
        visualWheel.transform.rotation = rotation;
    }

	/// input for forward, back left and right
    public void FixedUpdate()
    {
		// Touch buttons are shown only while driving; with the map open or no car, the car gets no
		// input at all.
		if (!MapCamera.isOnMap && Camera.main.GetComponent<MainScript>().car != null) {
			btnForward.GetComponent<Image> ().enabled = true;
			btnBack.GetComponent<Image> ().enabled = true;

			float motor = maxMotorTorque * Input.GetAxis ("Vertical");
			float steering = maxSteeringAngle * Input.GetAxis ("Horizontal");

			speed = Get_Current_Speed ();

			if (accelerationMobile != 0) {
				motor = maxMotorTorque * accelerationMobile;
			}

			if (SteeringScript.steeringMobile != 0) {
				steering = maxSteeringAngle * SteeringScript.steeringMobile;
			}

			foreach (AxleInfo axleInfo in axleInfos) {
				if (axleInfo.steering) {
					axleInfo.leftWheel.steerAngle = steering;
					axleInfo.rightWheel.steerAngle = steering;
				}
				if (axleInfo.motor) {
					// Reverse gets half torque and only below maxSpeed/maxRange, an integer
					// division: with 100 and 5 reversing is limited below 20 km/h.
					if (motor < 0 && speed <= 0) {
						if (Mathf.Abs (speed) < maxSpeed / maxRange && !isStationed) {

							axleInfo.leftWheel.motorTorque = motor / 2;
							axleInfo.rightWheel.motorTorque = motor / 2;
						} else {
							axleInfo.leftWheel.motorTorque = 0;
							axleInfo.rightWheel.motorTorque = 0;
						}
					} else if (motor > 0 && speed >= 0) {
						if (speed < maxSpeed && !isStationed) {
							axleInfo.leftWheel.motorTorque = motor;
							axleInfo.rightWheel.motorTorque = motor;
						} else {
							axleInfo.leftWheel.motorTorque = 0;
							axleInfo.rightWheel.motorTorque = 0;
						}
					} else {
						axleInfo.leftWheel.motorTorque = 0;
						axleInfo.rightWheel.motorTorque = 0;
					}
				}
				if (axleInfo.brake) {
					// Brakes when input opposes the current direction, when the car is still with
					// no input, or while the latch is already set; zeroing torque here overrides
					// the motor branch on the same axle.
					if ((motor > 0 && speed < 0) || (motor < 0 && speed > 0) || isStationed || (speed == 0 && motor == 0)) {
						isStationed = true;
						axleInfo.leftWheel.motorTorque = 0;
						axleInfo.rightWheel.motorTorque = 0;

						axleInfo.leftWheel.brakeTorque = brake;
						axleInfo.rightWheel.brakeTorque = brake;
					} else {
						axleInfo.leftWheel.brakeTorque = 0;
						axleInfo.rightWheel.brakeTorque = 0;
					}
				}
				ApplyLocalPositionToVisuals (axleInfo.leftWheel);
				ApplyLocalPositionToVisuals (axleInfo.rightWheel);
			}
			// Releasing the input is the only thing that clears the latch, so pressing the
			// opposite direction brakes to a stop before the car can move the other way.
			if (isStationed && motor == 0) {
				isStationed = false;
			}
		} else {
			btnForward.GetComponent<Image> ().enabled = false;
			btnBack.GetComponent<Image> ().enabled = false;
		}
    }

	private int Get_Current_Speed()
	{
		// Local z velocity gives the direction: positive forward, negative backward.
		float sp = transform.InverseTransformDirection (GetComponent<Rigidbody> ().velocity).z;
		if (sp == 0) {
			return 0;
		}

		// Sign of the local z velocity times the speed in m/s times 3.6 gives signed km/h,
		// truncated; 10 m/s backwards gives -36.
		return (int)((sp / Mathf.Abs (sp)) * GetComponent<Rigidbody> ().velocity.magnitude * 3.6f); 
	}

	/// <summary>
	/// Value from the most recent FixedUpdate, not recomputed.
	/// </summary>
	public int Get_Speed()
	{
		return speed;
	}
}

[Serializable]
public class AxleInfo
{
	public WheelCollider leftWheel;
	public WheelCollider rightWheel;
	public bool motor;                                 // is this wheel attached to motor?
	/// <summary>
	/// Whether this axle receives brake torque when braking.
	/// </summary>
	public bool brake;
	public bool steering;                              // does this wheel apply steer angle?
}
