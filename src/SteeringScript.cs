/*
 * Turns one of three inputs, chosen by the "Steering" PlayerPrefs string, into the static
 * steeringMobile value in -1..1, while button handlers set the car's accelerationMobile to 1, -1
 * or 0. In wheel mode this UI image rotates by the angle a touch sweeps around its centre, capped
 * at ±160 degrees; accelerometer mode copies the device x tilt; arrows mode eases toward the
 * target the arrow buttons set. The arrows hide when there is no car, and the wheel too while the
 * map view is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class SteeringScript : MonoBehaviour
{
    /// <summary>
    /// Rotation limit in degrees and the divisor from rotation to steering, so +160 gives -1 and
    /// -160 gives 1.
    /// </summary>
    private const float maxAngle = 160.0f;
    private enum Steering { wheel, accelerometer, arrows };
    private Steering steeringChoice;

    private bool rotateWheel;

    public Sprite wheelNormal;
    public Sprite WheelTransparent;

    public Sprite leftNormal;
    public Sprite leftTransparent;

    public Sprite rightNormal;
    public Sprite rightTransparent;

    public GameObject leftBtn;
    public GameObject rightBtn;

    /// <summary>
    /// Arrows-mode rate in steering units per second; at 4, steering goes from 0 to 1 in 0.25 s.
    /// </summary>
    public int timeWheelRotate;

    [Range(-1, 1)]
    public static float steeringMobile;
    [Range(-1, 1)]
    private float steeringMobileTo;

    private Vector2 firstHitPos;
    /// <summary>
    /// Wheel rotation, as -180..180, that the current drag adds its sweep to; refreshed from the
    /// transform whenever no touch is held or the wheel is released.
    /// </summary>
    private float lastAngle;
    /// <summary>
    /// -1 means no touch is being followed.
    /// </summary>
    private int lastIndexAndroid;

    private float angle;

    public Sprite forwardImageTransparent;
    public Sprite forwardImageNormal;

    public Sprite backImageTransparent;
    public Sprite backImageNormal;

    private CarController car;

    void Awake()
    {
        if (Camera.main.GetComponent<MainScript>().car != null)
        {
            car = Camera.main.GetComponent<MainScript>().car.GetComponent<CarController>();
        }

        rotateWheel = false;

        steeringMobile = 0;
        lastAngle = 0;

        lastIndexAndroid = -1;

        // Any other string leaves steeringChoice at its default, the first enum value, wheel.
        switch (PlayerPrefs.GetString("Steering", "arrows"))
        {
            case "wheel":
                steeringChoice = Steering.wheel;
                break;
            case "arrows":
                steeringChoice = Steering.arrows;
                break;
            case "accelerometer":
                steeringChoice = Steering.accelerometer;
                break;
        }

        steeringMobileTo = 0;
    }

    void Update()
    {
        // car is looked up once in Awake; if it was null then, the script only hides the arrows
        // every frame.
        if (car == null)
        {
            leftBtn.GetComponent<Image>().enabled = false;
            rightBtn.GetComponent<Image>().enabled = false;
            return;
        }

        if (MapCamera.isOnMap)
        {
            GetComponent<Image>().enabled = false;
            leftBtn.GetComponent<Image>().enabled = false;
            rightBtn.GetComponent<Image>().enabled = false;
            return;
        }

        if (steeringChoice == Steering.wheel)
        {
            GetComponent<Image>().enabled = true;

            if (car == null)
            {
                Debug.LogError("This script has no car attached.");
            }
            if (rotateWheel)
            {
                bool hasTouch = true;
                Vector2 pos = Vector2.zero;

                if (Input.touchCount > 0)
                {
                    // The touch index is taken once per drag (the newest touch) and kept until the
                    // touch ends, so the wheel follows one finger even if others touch later; if
                    // an earlier finger lifts, the newest touch is taken again.
                    if (lastIndexAndroid == -1 || lastIndexAndroid >= Input.touchCount)
                    {
                        lastIndexAndroid = Input.touchCount - 1;
                    }

                    Touch touch = Input.GetTouch(lastIndexAndroid);
                    pos = touch.position;
                }
                else
                {
                    hasTouch = false;
                }

                if (hasTouch)
                {
                    // Both vectors run from a touch point to the wheel centre; the sign of their
                    // 2D cross product picks the direction, so a counterclockwise sweep of 90
                    // degrees gives +90.
                    Vector2 v1_1 = (Vector2)transform.position - firstHitPos;
                    Vector2 v1_2 = (Vector2)transform.position - pos;

                    int cross = -v1_1.x * v1_2.y + v1_1.y * v1_2.x >= 0 ? -1 : 1;
                    float angleTmp = cross * Vector2.Angle(v1_1, v1_2);

                    // Vector2.Angle never exceeds 180, so a sweep past a half turn flips
                    // angleTmp's sign. While pinned at ±160, a total on the opposite side is
                    // ignored.
                    if (Mathf.Abs(angle) == maxAngle)
                    {
                        int sign = angle >= 0 ? 1 : -1;
                        int signTmp = lastAngle + angleTmp >= 0 ? 1 : -1;

                        if (sign == signTmp)
                        {
                            Set_Angle(angleTmp);
                        }
                    }
                    else
                    {
                        Set_Angle(angleTmp);
                    }
                }
                else
                {
                    // With the wheel pressed but no touch, the rotation is read back as -180..180,
                    // so 350 becomes -10.
                    if (transform.rotation.eulerAngles.z <= 180)
                        lastAngle = angle = transform.rotation.eulerAngles.z;
                    else
                        lastAngle = angle = transform.rotation.eulerAngles.z - 360;

                    lastIndexAndroid = -1;
                }
            }
            else
            {
                // When released, the wheel turns back towards 0 at a rate scaled by car speed, so
                // it does not return while the car is standing still; the steering follows it.
                if (transform.rotation.eulerAngles.z <= 180)
                {
                    float z = Mathf.MoveTowardsAngle(transform.rotation.eulerAngles.z, 0, Time.deltaTime * car.Get_Speed());
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                    lastAngle = angle = transform.rotation.eulerAngles.z;
                }
                else
                {
                    float z = Mathf.MoveTowardsAngle(transform.rotation.eulerAngles.z, 0, Time.deltaTime * car.Get_Speed());
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                    lastAngle = angle = transform.rotation.eulerAngles.z - 360;
                }
                // A wheel at -10 degrees gives steering 0.0625.
                steeringMobile = -angle / maxAngle;

                lastIndexAndroid = -1;
            }
        }
        else if (steeringChoice == Steering.accelerometer)
        {
            // Raw tilt, applied with no smoothing or limit.
            steeringMobile = Input.acceleration.x;
            GetComponent<Image>().enabled = false;
        }
        else if (steeringChoice == Steering.arrows)
        {
            // Moves at most timeWheelRotate per second toward the -1, 0 or 1 set by the arrow
            // handlers.
            steeringMobile = Mathf.MoveTowards(steeringMobile, steeringMobileTo, Time.deltaTime * timeWheelRotate);

            leftBtn.GetComponent<Image>().enabled = true;
            rightBtn.GetComponent<Image>().enabled = true;
        }
    }

    /// <summary>
    /// Rotates the wheel to lastAngle + angleNew, limited to ±maxAngle, and maps that onto
    /// steeringMobile in -1..1. The sign is flipped, so a positive z rotation steers left: 80
    /// degrees gives -0.5.
    /// </summary>
    private void Set_Angle(float angleNew)
    {
        // Does nothing while angle is NaN.
        if (angle.ToString() != "NaN")
        {
            if (Mathf.Abs(lastAngle + angleNew) > maxAngle)
            {
                // Past the limit the wheel is pinned at the signed maxAngle: lastAngle 120 plus a
                // sweep of 60 pins it at 160 with steering -1.
                int sign = lastAngle + angleNew >= 0 ? 1 : -1;
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, sign * maxAngle));
                steeringMobile = -(sign * maxAngle) / maxAngle;
                // This exact ±maxAngle is what Update's pinned check compares against.
                angle = sign * maxAngle;
            }
            else
            {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, lastAngle + angleNew));
                steeringMobile = -(lastAngle + angleNew) / maxAngle;
                // angle keeps only this sweep, while the rotation and steering use lastAngle plus
                // the sweep.
                angle = angleNew;
            }
        }
    }

    /// <summary>
    /// Each arrow press swaps in the normal sprite and sets the target, -1 for the left handler and
    /// 1 for the right; each release shows the transparent sprite and sets 0.
    /// </summary>
    public void On_Click_Left_Down(GameObject btn)
    {
        btn.GetComponent<Image>().sprite = leftNormal;
        steeringMobileTo = -1;
    }
    public void On_Click_Left_Up(GameObject btn)
    {
        btn.GetComponent<Image>().sprite = leftTransparent;
        steeringMobileTo = 0;
    }

    public void On_Click_Right_Down(GameObject btn)
    {
        btn.GetComponent<Image>().sprite = rightNormal;
        steeringMobileTo = 1;
    }
    public void On_Click_Right_Up(GameObject btn)
    {
        btn.GetComponent<Image>().sprite = rightTransparent;
        steeringMobileTo = 0;
    }

    /// <summary>
    /// The press starts wheel mode's drag: rotateWheel turns on and the start point is recorded.
    /// </summary>
    public void On_Click_Wheel_Down()
    {
        GetComponent<Image>().sprite = wheelNormal;
        // The newest touch, if there is one, overwrites this mouse position.
        firstHitPos = Input.mousePosition;
        if (Input.touchCount > 0)
            firstHitPos = Input.GetTouch(Input.touchCount - 1).position;

        rotateWheel = true;
    }
    public void On_Click_Wheel_Up()
    {
        GetComponent<Image>().sprite = WheelTransparent;
        rotateWheel = false;
    }

    /// <summary>
    /// These set the CarController field directly, 1 forward, -1 back and 0 on release; car must
    /// already have been found in Awake.
    /// </summary>
    public void On_Click_Forward_Down(GameObject btnForward)
    {
        btnForward.GetComponent<Image>().sprite = forwardImageNormal;
        car.accelerationMobile = 1;
    }
    public void On_Click_Forward_Up(GameObject btnForward)
    {
        btnForward.GetComponent<Image>().sprite = forwardImageTransparent;
        car.accelerationMobile = 0;
    }

    public void On_Click_Back_Down(GameObject btnBack)
    {
        btnBack.GetComponent<Image>().sprite = backImageNormal;
        car.accelerationMobile = -1;
    }
    public void On_Click_Back_Up(GameObject btnBack)
    {
        btnBack.GetComponent<Image>().sprite = backImageTransparent;
        car.accelerationMobile = 0;
    }
}
