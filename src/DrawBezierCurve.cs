/*
 * Builds a traffic lane as a Bezier curve from child control points and spawns AI cars onto it.
 * Update resamples the curve whenever a control point moves, and when the lane is active and empty
 * it picks spawn indices and instantiates cars facing along the curve, counting them against a
 * global cap on MainScript. Cars move on to a random successor lane, semaphores toggle hasGreen,
 * and disabling the lane removes its cars that are far from the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawBezierCurve : MonoBehaviour
{
    /// <summary>
    /// Step in t between curve samples.
    /// </summary>
    private const float timeBezier = 0.1f;

    public List<Transform> points = new List<Transform>();
    public List<Vector3> bezierCurvePoints = new List<Vector3>();

    private List<Vector3> oldPoints = new List<Vector3>();

    /// <summary>
    /// Possible successor lanes; a car picks one at random.
    /// </summary>
    public List<DrawBezierCurve> nextBezierCurves = new List<DrawBezierCurve>();
    public List<AICarController> carsToSpawn = new List<AICarController>();
    public List<AICarController> currentCars = new List<AICarController>();

    [Range(0, 2)]
    public int nrCarsToSpawn;
    [Range(10, 60)]
    public int maxLineSpeed;
    /// <summary>
    /// While true the lane spawns no cars.
    /// </summary>
    public bool isSetOff;
    public bool hasGreen;
    public RoadType roadType;
    public enum RoadType { normal, input, output }

    /// <summary>
    /// Cars are not spawned at curve points closer than this to the main camera.
    /// </summary>
    private int minDistanceNotSpawn;

    private void OnApplicationQuit()
    {
        Destroy(this);
    }

    private void OnDisable()
    {
        // Removing at i and stepping back keeps the loop on the element that shifted into slot i.
        for (int i = 0; i < currentCars.Count; i++)
        {
            try
            {
                if (currentCars[i] != null && Vector3.Distance(currentCars[i].transform.position, Camera.main.transform.position) > Camera.main.GetComponent<MainScript>().distanceFromCameraToSetOffLine)
                {
                    Destroy(currentCars[i].gameObject);
                    currentCars.RemoveAt(i);
                    // Keeps the global car count in step with destroyed cars so new ones can spawn
                    // elsewhere.
                    Camera.main.GetComponent<MainScript>().nrOfCarsInstantiated--;
                    i--;
                }
            }
            catch (MissingReferenceException e)
            {
                Debug.Log("Not error " + e.Message);
            }
        }
    }

    private void Awake()
    {
        minDistanceNotSpawn = Camera.main.GetComponent<MainScript>().minDistanceNotSpawn;
        // Output lanes never spawn cars.
        if (roadType == RoadType.output)
            nrCarsToSpawn = 0;
    }

    private void Update()
    {
        if (Points_Have_Change())
            Set_Bezier_Curve();
        // Spawns only on an enabled, empty lane whose curve has more than 10 samples, so the index
        // trimming in Get_Spawn_Points has room.
        if (!isSetOff && nrCarsToSpawn > 0 && currentCars.Count == 0 && bezierCurvePoints.Count > 10)
        {
            // A copy is passed because Get_Spawn_Points removes elements from its argument.
            List<Vector3> pointsToSpawn = new List<Vector3>();
            foreach (Vector3 point in bezierCurvePoints)
            {
                pointsToSpawn.Add(point);
            }
            Instantiate_Cars(Get_Spawn_Points(pointsToSpawn));
        }
    }
    public DrawBezierCurve Get_Next_Bezier_Curve()
    {
        // Returns null when there is no successor, a lane end.
        if (nextBezierCurves.Count == 0)
            return null;

        return nextBezierCurves[Random.Range(0, nextBezierCurves.Count)];
    }

    private void Instantiate_Cars(List<int> pointsToSpawn)
    {
        // No spawning in the first half second after a level load.
        if (Time.timeSinceLevelLoad < 0.5f)
        {
            return;
        }
        int idx = 0;
        foreach (int index in pointsToSpawn)
        {
            // Counts every spawn slot visited, including skipped ones, so the bus check matches
            // the second slot.
            idx++;
            if (Vector3.Distance(bezierCurvePoints[index], Camera.main.transform.position) > minDistanceNotSpawn && Camera.main.GetComponent<MainScript>().nrOfCarsInstantiated < Camera.main.GetComponent<MainScript>().maxAmountOfCars)
            {
                GameObject car = carsToSpawn[Random.Range(0, carsToSpawn.Count)].gameObject;
                // A bus drawn for the second slot cancels the rest of the spawn.
                if (idx == 2 && car.GetComponent<AICarController>().isBus)
                    return;
                Vector3 v = -car.transform.right;
                Vector3 v1 = bezierCurvePoints[index + 1];
                // Direction of the curve segment from the spawn point to the next sample.
                Vector3 v2 = bezierCurvePoints[index + 1] - bezierCurvePoints[index];
                Vector3 v3 = car.transform.forward;
                float angle = Vector3.Angle(v2, v3);
                // Vector3.Angle is unsigned, so a segment pointing toward the prefab's left side
                // makes the yaw negative.
                if (Vector3.Dot(v, v2) > 0)
                {
                    angle = -angle;
                }
                Camera.main.GetComponent<MainScript>().nrOfCarsInstantiated++;
                car = Instantiate(car, bezierCurvePoints[index], Quaternion.Euler(0, angle, 0));
                currentCars.Add(car.GetComponent<AICarController>());
                car.GetComponent<AICarController>().currentLine = this;
                car.GetComponent<AICarController>().nextPoint = v1;
                if (!car.GetComponent<AICarController>().isBus)
                {
                    car.GetComponent<AICarController>().maxSpeed = maxLineSpeed;
                }
                else
                {
                    // Buses are capped at 20 and end spawning after one, so a lane gets at most
                    // one bus per spawn.
                    car.GetComponent<AICarController>().maxSpeed = 20;
                    return;
                }
            }
        }
    }

    public int Get_Index_Bezier_Point(Vector3 point)
    {
        // Exact vector equality; the last point is never matched, and -1 means not found.
        for (int i = 0; i < bezierCurvePoints.Count - 1; i++)
        {
            if (bezierCurvePoints[i] == point)
            {
                return i;
            }
        }
        return -1;
    }

    private List<int> Get_Spawn_Points(List<Vector3> pointsToSpawn)
    {
        // Drops the first two and the last sample.
        pointsToSpawn.RemoveAt(0);
        pointsToSpawn.RemoveAt(0);
        pointsToSpawn.RemoveAt(pointsToSpawn.Count - 1);
        List<int> indices = new List<int>();
        switch (nrCarsToSpawn)
        {
            case 1:
                // With 11 samples, 8 remain and Random.Range(2, 6) yields 2..5, the upper bound
                // excluded.
                indices.Add(Random.Range(2, pointsToSpawn.Count - 2));
                break;
            case 2:
                // Two more samples go, leaving 6; one car is placed in 0..2 and one in 3..5 so
                // they do not overlap.
                pointsToSpawn.RemoveAt(3);
                pointsToSpawn.RemoveAt(3);
                indices.Add(Random.Range(0, 3));
                indices.Add(Random.Range(3, 6));
                break;
            default:
                break;
        }
        return indices;
    }

    private void Set_Bezier_Curve()
    {
        bezierCurvePoints.Clear();

        // Accumulated float steps may not land exactly on 1, so the final control point is
        // appended to make the curve end on it.
        for (float t = 0; t <= 1; t += timeBezier)
        {
            bezierCurvePoints.Add(Get_Bezier_Point_Formula(t));
        }
        bezierCurvePoints.Add(points[points.Count - 1].transform.position);
    }
    private Vector3 Get_Bezier_Point_Formula(float t)
    {
        // Degree is one less than the number of control points.
        int n = points.Count - 1;
        if (t < 0 || t > 1)
        {
            Debug.LogError("Bezier Time is not set right");
            return Vector2.zero;
        }
        if (n < 0)
        {
            Debug.LogError("n can't be less than 0");
            return Vector2.zero;
        }
        float x = 0;
        float z = 0;
        int j = n;
        // Bernstein sum: for 3 points at t = 0.5 the weights are 0.25, 0.5, 0.25. Only x and z are
        // blended; height is fixed at 0.6.
        for (int i = 0; i <= n; i++)
        {
            x = x + Binomial_Coefficient(n, i) * Mathf.Pow(t, i) * Mathf.Pow(1 - t, j) * points[i].transform.position.x;
            z = z + Binomial_Coefficient(n, i) * Mathf.Pow(t, i) * Mathf.Pow(1 - t, j) * points[i].transform.position.z;
            j--;
        }

        return new Vector3(x, 0.6f, z);
    }

    private int Binomial_Coefficient(int n, int k)
    {
        // Integer division of int factorials; 12! is the largest factorial that fits in an int.
        return Factorial(n) / ((Factorial(k)) * (Factorial(n - k)));
    }

    private int Factorial(int x)
    {
        int result = 1;
        for (int i = 1; i <= x; i++)
        {
            result = result * i;
        }
        return result;
    }

    [ContextMenu("Add Point")]
    private void Add_Point()
    {
        GameObject point = new GameObject();
        Transform pointTransform = point.GetComponent<Transform>();
        pointTransform.name = points.Count.ToString();
        pointTransform.transform.parent = this.transform;
        // A new point starts at the last point's local position, or at the origin when fewer than
        // two points exist.
        if (points.Count > 1)
        {
            pointTransform.transform.localPosition = points[points.Count - 1].transform.localPosition;
        }
        else
        {
            pointTransform.transform.localPosition = Vector3.zero;
        }
        points.Add(pointTransform);
    }

    [ContextMenu("Remove Point")]
    private void Remove_Point()
    {
        if (points.Count > 0)
        {
            // Assumes the children are exactly the control points in order; otherwise only an
            // error is logged.
            if (transform.childCount != points.Count)
            {
                Debug.LogError("You did something wrong.");
            }
            else
            {
                DestroyImmediate(transform.GetChild(points.Count - 1).gameObject);
                points.RemoveAt(points.Count - 1);
            }
        }
    }

    [ContextMenu("Remove All Bezier Points")]
    private void Remove_All_Bezier_Points()
    {
        bezierCurvePoints.Clear();
    }

    private void Set_Old_Points()
    {
        oldPoints.Clear();
        foreach (Transform point in points)
        {
            oldPoints.Add(point.transform.position);
        }
    }

    /// <summary>
    /// Refreshes the cached positions whenever it reports a change, so one edit triggers one curve
    /// rebuild.
    /// </summary>
    private bool Points_Have_Change()
    {
        if (oldPoints.Count != points.Count)
        {
            Set_Old_Points();
            return true;
        }
        for (int i = 0; i < points.Count; i++)
        {
            if (oldPoints[i] != points[i].transform.position)
            {
                Set_Old_Points();
                return true;
            }
        }
        return false;
    }
}
