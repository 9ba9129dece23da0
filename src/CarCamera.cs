/*
 * Third-person camera for the player's car with two modes. In follow mode, LateUpdate places the
 * camera behind the car at a set distance and height, smoothing the yaw and refusing moves that
 * would bring it within half a unit of a surface. Clicking on the car starts orbit mode: the
 * camera is parented to a pivot at the car and mouse drags rotate that pivot, with the same wall
 * check undoing a bad rotation. Releasing the mouse button swaps the hierarchy back and returns to
 * follow mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarCamera : MonoBehaviour
{
    private const float maxDistanceFromWall = 0.5f;
    private const float minRotationUp = 50;
    private const float minRotationDown = -20;

    private Transform car;

    public float distance;
    public float height;
    public float rotationTime;
    public float heightTime;
    public GameObject cameraPivot;

    private Vector3 lastPos;
    private Vector2 firstHitPos;
    private float lastRotationPivotX;
    private float lastRotationPivotY;

    /// <summary>
    /// Static, so it is shared by every instance and readable from other scripts; true while the
    /// mouse is orbiting the camera.
    /// </summary>
    public static bool rotateAroundCar;

    private float Get_Rotation_Angle()
    {
        // Backing up faster than 0.5 along the car's local z flips the target yaw by 180 degrees,
        // so the camera swings round to face the direction of travel.
        if (car.InverseTransformDirection(car.GetComponent<Rigidbody>().velocity).z < -0.5f)
        {
            return car.eulerAngles.y + 180;
        }
        else
        {
            return car.eulerAngles.y;
        }
    }

    void Start()
    {
        // Distance and height come from saved integer preferences, defaulting to 5 and 2.
        distance = PlayerPrefs.GetInt("CarCameraDistance", 5);
        height = PlayerPrefs.GetInt("CarCameraHeight", 2);
        // The car is only picked up here, so it must already be assigned on MainScript when Start
        // runs; otherwise LateUpdate never moves the camera.
        if (transform.GetComponent<MainScript>().car != null)
        {
            car = transform.GetComponent<MainScript>().car.transform;
        }
		rotateAroundCar = false;
    }

    void Rotate_Around_Car()
    {
        if (Camera.main.GetComponent<MainScript>().car != null)
        {
            float mulX = -1;
            float mulY = 1;
            float sensitivity = 5f;


            // Pixel drag from the click point divided by 5: a 50-pixel drag is 10 degrees. The
            // horizontal term is negated, so dragging right turns the pivot the other way.
            float mouseX = (firstHitPos.x - Input.mousePosition.x) / sensitivity * mulX;
            float mouseY = (firstHitPos.y - Input.mousePosition.y) / sensitivity * mulY;
            // Vertical drag changes pitch (pivot X) and horizontal drag changes yaw (pivot Y).
            float newRotPivotX = lastRotationPivotX + mouseY;
            float newRotPivotY = lastRotationPivotY + mouseX;
            // Pitch is clamped to -20..50 degrees; this only works because the start pitch was
            // mapped into -180..180 when orbiting began.
            if (newRotPivotX <= minRotationDown)
            {
                newRotPivotX = minRotationDown;
            }
            else if (newRotPivotX >= minRotationUp)
            {
                newRotPivotX = minRotationUp;
            }

            // Eases toward the target by deltaTime*10 each frame rather than snapping.
            float finalRot1 = Mathf.LerpAngle(cameraPivot.transform.rotation.eulerAngles.x, newRotPivotX, Time.deltaTime * 10);
            float finalRot2 = Mathf.LerpAngle(cameraPivot.transform.rotation.eulerAngles.y, newRotPivotY, Time.deltaTime * 10);

            Quaternion pivotFinalRot = Quaternion.Euler(finalRot1, finalRot2, 0);
            Quaternion lastPivotRot = cameraPivot.transform.rotation;
            // The camera is a child of the pivot in orbit mode, so rotating the pivot moves the
            // camera around the car.
            cameraPivot.transform.rotation = pivotFinalRot;

            List<Vector3> DirectionsOfRays = new List<Vector3>();
            DirectionsOfRays.Add(Vector3.right);
            DirectionsOfRays.Add(Vector3.left);
            DirectionsOfRays.Add(Vector3.forward);
            DirectionsOfRays.Add(Vector3.back);
            DirectionsOfRays.Add(Vector3.up);
            DirectionsOfRays.Add(Vector3.down);

            // If the new camera position is within 0.5 of a surface along any world axis, the
            // previous pivot rotation is restored.
            if (Camera_Hit_Wall(transform.position, maxDistanceFromWall, DirectionsOfRays))
            {
                cameraPivot.transform.rotation = lastPivotRot;
            }
            transform.LookAt(car);
        }
    }

    void LateUpdate()
    {
        // Does nothing while the map view is open or no car exists; the pivot is always kept on
        // the car so orbiting starts from the right center.
        if (car != null && !MapCamera.isOnMap && Camera.main.GetComponent<MainScript>().car != null)
        { 

			cameraPivot.transform.position = car.transform.position;

			if (car != null && rotateAroundCar) {
				Rotate_Around_Car ();
			} else if (car != null && !rotateAroundCar) {
				float wantedRotationAngle = Get_Rotation_Angle ();
				float finalRotation = transform.eulerAngles.y;
				float wantedHeight = car.position.y + height;
				float currentHeight = transform.position.y;

				// Yaw eases toward the target at rotationTime per second, while height snaps
				// straight to car height plus offset.
				finalRotation = Mathf.LerpAngle (finalRotation, wantedRotationAngle, Time.deltaTime * rotationTime);
				currentHeight = wantedHeight;

				Vector3 position = car.position;
				// Target point is distance units behind the car along the smoothed yaw.
				position -= Quaternion.Euler (0, finalRotation, 0) * Vector3.forward * distance;
			
				Vector3 finalPosition;
				// More than one unit beyond the follow distance (e.g. after a respawn) jumps
				// straight to the target; otherwise the camera moves at twice the absolute car
				// speed per second.
				if (Vector3.Distance (transform.position, car.position) > distance + 1) {
					finalPosition = new Vector3 (position.x, currentHeight, position.z);
				} else {
					finalPosition = Vector3.MoveTowards (transform.position, new Vector3 (position.x, currentHeight, position.z), Time.deltaTime * Mathf.Abs (car.GetComponent<CarController> ().Get_Speed () * 2));
				}

				transform.position = new Vector3 (position.x, currentHeight, position.z);
				List<Vector3> DirectionsOfRays = new List<Vector3> ();
				DirectionsOfRays.Add (Vector3.right);
				DirectionsOfRays.Add (Vector3.left);
				DirectionsOfRays.Add (Vector3.forward);
				DirectionsOfRays.Add (Vector3.back);
				DirectionsOfRays.Add (Vector3.up);
				DirectionsOfRays.Add (Vector3.down);

				// A target within 0.5 of a surface along any axis is rejected and the camera stays
				// at its previous frame position.
				if (Camera_Hit_Wall (finalPosition, maxDistanceFromWall, DirectionsOfRays)) {
					finalPosition = lastPos;
					Debug.DrawRay (transform.position, Vector3.left, Color.cyan);
				}

				transform.position = finalPosition;
				lastPos = transform.position;

				transform.LookAt (car);
			}
            

            // Ends orbit mode on mouse release by undoing the parent swap made when orbiting
            // started.
            if (Input.GetMouseButtonUp(0) && rotateAroundCar)
            {
                rotateAroundCar = false;
                transform.parent = null;
                cameraPivot.transform.parent = transform;
            }
        }
    }

    /// <summary>
    /// Only a click whose ray first hits an object tagged "Player" starts orbit mode.
    /// </summary>
    public void On_Click_Rotate_Camera_Around_Car()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.transform.tag == "Player")
            {
                firstHitPos = Input.mousePosition;
                lastRotationPivotX = cameraPivot.transform.rotation.eulerAngles.x;
                lastRotationPivotY = cameraPivot.transform.rotation.eulerAngles.y;

                // Euler X comes back in 0..360; a tilt of 350 becomes -10 so the clamp range
                // -20..50 compares correctly.
                if (lastRotationPivotX >= 180)
                {
                    lastRotationPivotX = lastRotationPivotX - 360;
                }
                rotateAroundCar = true;
                // Swaps the hierarchy: the pivot is detached and the camera becomes its child, so
                // pivot rotation orbits the camera.
                cameraPivot.transform.parent = null;
                transform.parent = cameraPivot.transform;
            }
        }
    }

    /// <summary>
    /// Rays are cast with no length limit and the hit distance is compared afterwards; returns true
    /// on the first direction with a hit within distance, false for an empty list or no close hit.
    /// </summary>
    bool Camera_Hit_Wall(Vector3 objPos, float distance, List<Vector3> directions)
    {
        foreach (Vector3 direction in directions)
        {
            RaycastHit hit;
            if (Physics.Raycast(objPos, direction, out hit))
            {
                if (Vector3.Distance(objPos, hit.point) <= distance)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Converts a rect given as screen fractions to pixels; (0.1, 0.2, 0.5, 0.25) on 1920x1080
    /// gives (192, 216, 960, 270).
    /// </summary>
    Rect Get_Rect_According_To_Screen(Rect rect)
    {
        return new Rect(Screen.width * rect.xMin, Screen.height * rect.yMin, Screen.width * rect.width, Screen.height * rect.height);
    }
}
