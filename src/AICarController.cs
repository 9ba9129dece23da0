/*
 * Drives an AI vehicle along a chain of curve points on each physics step. Set_Go decides whether
 * the car may move, advances nextPoint along currentLine or hands the car to the next curve, and
 * destroys the car when it passes beyond a camera distance on a set-off line or has no further
 * curve. FixedUpdate then steers toward nextPoint, keeps speed near maxSpeed plus a per-car random
 * offset using motor torque and velocity damping, and syncs the wheel meshes. The car keeps the
 * curve's currentCars list and MainScript's nrOfCarsInstantiated counter in step whenever it
 * joins, leaves or is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AICarController : MonoBehaviour
{
	private const float distanceToRaycast = 5;
	private const float distanceToNextPoint = 3;
	public List<AxleInfo> axleInfos; 
	public float maxMotorTorque;
	public float maxSteeringAngle;
	public float brake;
	public int maxSpeed;
	public int maxBreak;
	
	public bool go;
	
	[Range(-1, 1)]
	public float direction;

	public Vector3 nextPoint = Vector3.zero;
	
	
	public Transform rayCast1;
	public Transform rayCast2;

	public DrawBezierCurve currentLine;
	public int indexBezierCurve;

	public bool isBus;

	[Range(-3, 3)]
	int speedError;
	
		
	void Awake()
	{
		// The integer Random.Range excludes its upper bound, so the offset is -3 to 3 and each car
		// cruises at a slightly different speed.
		speedError = Random.Range (-3, 4);
		// Integer division: a maxSpeed of 20 gives a starting speed of 3 along the car's forward
		// axis.
		GetComponent<Rigidbody> ().velocity = transform.forward * (maxSpeed/6);
	}
	
	
	void Set_Go()
	{
		if (currentLine != null && currentLine.isSetOff)
			if (Vector3.Distance (transform.position, Camera.main.transform.position) > Camera.main.GetComponent<MainScript> ().distanceFromCameraToSetOffLine) 
			{
				// Leaving the curve's list and lowering the spawn counter keep the bookkeeping
				// matched to the live cars.
				currentLine.currentCars.Remove (this);
				Destroy (gameObject);
				Camera.main.GetComponent<MainScript> ().nrOfCarsInstantiated--;
				return;
			}

		// A zero nextPoint counts as having no target, so go is left as it was.
		if (nextPoint != Vector3.zero && currentLine != null)
		{
			if (Vector3.Distance (transform.position, nextPoint) > distanceToNextPoint) 
			{
				List<Transform> rayCasts = new List<Transform> ();
				rayCasts.Add (rayCast1);
				rayCasts.Add (rayCast2);
				// If either forward probe hits another AI car or the player, the car holds back.
				if (Check_Raycast (rayCasts)) 
				{
					go = false;
				} 
				else 
				{
					go = true;
				}
			}
			else
			{
				// An index of -1 is treated as the end of the curve, where the car waits until
				// hasGreen before switching. Any other index moves the target one point further
				// along the same curve.
				int index = currentLine.Get_Index_Bezier_Point(nextPoint);
				if(index == -1)
				{
					go = false;
					if (currentLine.hasGreen)
					{
						currentLine.currentCars.Remove (this);
                        currentLine = currentLine.Get_Next_Bezier_Curve();
                        if (currentLine == null) {
                            Camera.main.GetComponent<MainScript> ().nrOfCarsInstantiated--;
                            Destroy (gameObject);
                            return;
                        }
						if (currentLine == null || currentLine != null && currentLine.isSetOff == true)
						{
							currentLine.currentCars.Remove (this);
							Camera.main.GetComponent<MainScript> ().nrOfCarsInstantiated--;
							Destroy (gameObject);
							return;
						}
						nextPoint = currentLine.bezierCurvePoints [0];
						// The car takes the new curve's speed limit.
						maxSpeed = currentLine.maxLineSpeed;
						currentLine.currentCars.Add (this);
					}
				}
				else
					nextPoint = currentLine.bezierCurvePoints[index + 1];
			}
			
		}

	}

	void FixedUpdate()
	{
		Set_Go ();
		if (go) 
		{
			Set_Direction ();
			
			
			// For example, with maxSpeed 50 and speedError -2, the car drives under 48, brakes
			// above 48 and coasts at exactly 48. Exact equality is possible because the speed is
			// an int.
			if (Get_Current_Speed () < maxSpeed + speedError) 
			{
				Accelerate (maxMotorTorque);
			} 
			else if (Get_Current_Speed () > maxSpeed + speedError) 
			{
				Stop();
				Accelerate (0);
				
			} 
			else 
			{
				Accelerate (0);
			}
		} 
		else 
		{
			Accelerate (0);
			Stop ();
		}
		foreach (AxleInfo axleInfo in axleInfos) 
		{
			if (axleInfo.steering) 
			{
				// The direction in [-1, 1] scales to the full steering angle each way.
				axleInfo.leftWheel.steerAngle = direction * maxSteeringAngle;
				axleInfo.rightWheel.steerAngle = direction * maxSteeringAngle;
			}
			ApplyLocalPositionToVisuals(axleInfo.leftWheel);
			ApplyLocalPositionToVisuals(axleInfo.rightWheel);
		}
	}
	
	public void ApplyLocalPositionToVisuals(WheelCollider collider)
	{
		// The visible wheel is expected to be the collider's first child, and colliders without
		// one are skipped.
		if (collider.transform.childCount == 0) {
			return;
		}
		
		Transform visualWheel = collider.transform.GetChild (0);
		
		Vector3 position;
		Quaternion rotation;
		collider.GetWorldPose (out position, out rotation);
		
		visualWheel.transform.position = position;
		visualWheel.transform.rotation = rotation;
	}

	void Accelerate(float motorTorque)
	{
		foreach (AxleInfo axleInfo in axleInfos) 
		{
			if (axleInfo.motor) 
			{
				axleInfo.leftWheel.motorTorque = motorTorque;
				axleInfo.rightWheel.motorTorque = motorTorque;
			}
		}
	}

	void Stop()
	{
		// Velocity shrinks by maxBreak per second and never overshoots zero.
		GetComponent<Rigidbody> ().velocity = Vector3.MoveTowards (GetComponent<Rigidbody> ().velocity, Vector3.zero, maxBreak * Time.deltaTime) ;
	}
	
	int Get_Current_Speed()
	{
		float forwardSpeed = transform.InverseTransformDirection (GetComponent<Rigidbody> ().velocity).z;
		// The sign of the forward component times the total speed, times 3.6, gives km/h, negative
		// when reversing.
		return(int)(forwardSpeed/Mathf.Abs(forwardSpeed) * GetComponent<Rigidbody> ().velocity.magnitude * 3.6f);
	}

	void Set_Direction()
	{
		// The target is projected to the car's height, so only the horizontal offset counts.
		Vector3 relativePoint = transform.InverseTransformPoint (nextPoint.x, transform.position.y, nextPoint.z);
		// x divided by the magnitude is the sine of the angle to the target, within -1 to 1. The
		// steer value changes by at most 0.5 per second.
		direction = Mathf.MoveTowards (direction, relativePoint.x/relativePoint.magnitude, 5 * 0.1f * Time.deltaTime);
	}

	bool Check_Raycast(List<Transform> rayCasts)
	{
		foreach (Transform rayCast in rayCasts) 
		{
			// RaycastAll returns every hit within range, so a nearer non-car collider cannot hide
			// a car behind it.
			RaycastHit[] hits = Physics.RaycastAll(rayCast.position, rayCast.TransformDirection(Vector3.forward), distanceToRaycast);
			for(int i = 0; i < hits.Length; i++)
			{
				if(hits[i].transform.tag == "tagAICar" || hits[i].transform.tag == "Player")
				{
					return true;
				}
			}
		}
		return false;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		// The probe lines are drawn only when both probes are assigned.
		if (rayCast1 != null && rayCast2 != null) 
		{
			Debug.DrawRay (rayCast1.position, rayCast1.TransformDirection (Vector3.forward) * distanceToRaycast, Color.red);
			Debug.DrawRay (rayCast2.position, rayCast2.TransformDirection (Vector3.forward) * distanceToRaycast, Color.red);
		}
	}
}
