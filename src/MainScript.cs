/*
 * Runs a pick-up-and-deliver loop around the selected car. Awake gathers spawn points, missions
 * and bezier lines from child transforms, places the car chosen in PlayerPrefs at a random spawn
 * point, and loads settings and coins. Each frame, Update spawns or removes waiting passengers
 * near this object, turns the direction arrow toward the drop-off, toggles lines by distance and
 * refreshes the speed readout. A ride is offered when the car comes within 10 units of a waiting
 * passenger, accepted through OnGoButton, and finished when the car stops within 10 units of the
 * drop-off. Watch_Ad then credits the reward, doubled if an ad is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Advertisements;

public class MainScript : MonoBehaviour
{
    /// <summary>
    /// Radius in world units for three checks in Update: offering a ride, withdrawing the offer
    /// once the car moves beyond it, and counting the car as arrived at the drop-off.
    /// </summary>
    private const float minDistanceMission = 10.0f;

    public GameObject car;

    /// <summary>
    /// Indexed by the "SelectedCar" PlayerPrefs value, which reads as 0 when unset.
    /// </summary>
    public List<GameObject> carsToInstantiate = new List<GameObject>();
    public Transform randomPositionCont;
    private List<Transform> randomPositionsInstantiate = new List<Transform>();

    public bool seeBezierCurves;
    public bool seePersonsLines;
    private bool isInSetSpeedRangeCoroutine;
    public List<Transform> intersections = new List<Transform>();

    public Transform missionCont;
    private List<Mission> missions = new List<Mission>();

    public int distanceFromCameraToSetOffLine;
    /// <summary>
    /// Passengers spawn inside this radius from this object and are removed beyond it; Awake logs
    /// an error if the line radius above is smaller.
    /// </summary>
    public int minDistanceNotSpawn;
    public int maxAmountOfCars;
    public int nrOfCarsInstantiated;

    public Image speedometer;
    public Text range;
    public Text speed;
    public Text playerCoinsText;
    public RectTransform takePassengerPanel;
    public Text takePassengerPanelText;
    public RectTransform congratsPanel;
    public Text congratsPanelText;
    public Transform directionTransform;

    private List<DrawBezierCurve> lines = new List<DrawBezierCurve>();

    /// <summary>
    /// Offered ride not yet accepted; missionTaken below is the accepted one. Update and OnGoButton
    /// keep at most one of the two set.
    /// </summary>
    private Mission missionToTake;
    private Mission missionTaken;
    private int lastMissionCost;

    /// <summary>
    /// Index of the spawn point the car was placed at, later handed to the person spawned at each
    /// drop-off.
    /// </summary>
    private int randomPerson;

    public PersonController personToInstantiate;

    void Awake()
    {
        for (int i = 0; i < randomPositionCont.childCount; i++)
        {
            randomPositionsInstantiate.Add(randomPositionCont.GetChild(i));
        }

        for (int i = 0; i < missionCont.childCount; i++)
        {
            missions.Add(new Mission(missionCont.GetChild(i)));
        }

        directionTransform.gameObject.SetActive(false);

        missionToTake = null;
        missionTaken = null;

        isInSetSpeedRangeCoroutine = false;

        Instantiate_Selected_Car();
        Camera.main.farClipPlane = PlayerPrefs.GetInt("FieldOfView", 300);

        maxAmountOfCars = PlayerPrefs.GetInt("CarDensity", 40);

        playerCoinsText.text = PlayerPrefs.GetInt("Coins", 50).ToString();

        if (distanceFromCameraToSetOffLine < minDistanceNotSpawn)
        {
            Debug.LogError("Error");
        }

        // GameObject.Find only sees active objects by name; if it finds none, car becomes null and
        // Update hides the speed UI and skips all mission logic.
        if (!GameObject.Find(car.name))
        {
            car = null;
        }

        foreach (Transform intersection in intersections)
        {
            foreach (DrawBezierCurve line in intersection.GetComponentsInChildren<DrawBezierCurve>())
            {
                lines.Add(line);
            }
        }
    }

    void Start()
    {
        Advertisement.Initialize("YOUR_GAME_ID", false);
    }

    private void Set_Direction()
    {
        if (missionTaken == null)
            return;

        // LookAt gives a yaw around y, but the arrow turns around z on screen, so the yaw moves to
        // z as 360 - y: a target at yaw 90 gives z 270, a quarter turn clockwise.
        directionTransform.LookAt(missionTaken.endPosition);
        directionTransform.localEulerAngles = new Vector3(0, 0, 360 - directionTransform.localEulerAngles.y);
    }

    private void Instantiate_Selected_Car()
    {
        car = Instantiate(carsToInstantiate[PlayerPrefs.GetInt("SelectedCar")]);

        randomPerson = Random.Range(0, randomPositionsInstantiate.Count);
        Transform t = randomPositionsInstantiate[randomPerson];

        car.transform.position = t.position;
        car.transform.rotation = t.rotation;
    }

    private void Move_In_CongratsPanel(int coins)
    {
        // Slides the panel vertically to 252 to show it; Move_Out_CongratsPanel slides it back to
        // 393, and the passenger panel uses -405 and -605 on x the same way.
        congratsPanel.DOAnchorPos(new Vector2(congratsPanel.anchoredPosition.x, 252), 0.2f).SetEase(Ease.OutExpo);
        congratsPanelText.text = "Thank you!\nYou got " + coins + " coins.\nWatch ad to double?";
    }

    private void Move_Out_CongratsPanel()
    {
        congratsPanel.DOAnchorPos(new Vector2(congratsPanel.anchoredPosition.x, 393), 0.2f).SetEase(Ease.OutExpo);
    }

    private void Move_In_TakePassengerPanel()
    {
        takePassengerPanel.DOAnchorPos(new Vector2(-405, takePassengerPanel.anchoredPosition.y), 0.8f).SetEase(Ease.OutExpo);
        if (missionToTake != null)
        {
            takePassengerPanelText.text = "I need a ride!\nDistance: " + missionToTake.distance + " meters\nCost: " + missionToTake.cost + " coins";
        }
    }

    private void Move_Out_TakePassengerPanel()
    {
        takePassengerPanel.DOAnchorPos(new Vector2(-605, takePassengerPanel.anchoredPosition.y), 0.8f).SetEase(Ease.OutExpo);
    }

    public void OnGoButton()
    {
        if (missionToTake == null)
            return;

        directionTransform.gameObject.SetActive(true);

        Move_Out_TakePassengerPanel();
        // The passenger is hidden and unlinked, so neither the spawn pass nor the offer search
        // treats that pickup as occupied, and no passenger spawns anywhere while a mission is
        // taken.
        missionTaken = missionToTake;
        missionToTake.person.SetActive(false);
        missionToTake.person = null;
        missionToTake = null;

        missionTaken.Set_Active_ParticleSystem_EndPosition(true);
    }

    private IEnumerator Set_Speed_Range()
    {
        isInSetSpeedRangeCoroutine = true;
        // Range and absolute speed are written, then the flag stays set for 0.2 s, so the readout
        // refreshes about five times a second.
        range.text = car.GetComponent<CarAudio>().Get_Range().ToString();
        speed.text = (Mathf.Abs(car.GetComponent<CarController>().Get_Speed())).ToString();
        yield return new WaitForSeconds(0.2f);
        isInSetSpeedRangeCoroutine = false;
    }

    public void Watch_Ad(bool statement)
    {
        Move_Out_CongratsPanel();

        // A true statement asks for an ad, first from the "rewardedVideoZone" placement, then the
        // default one; false, or no ad ready, credits the plain reward. With cost 12 and 50 coins:
        // declined gives 62, a shown ad gives 74.
        if (statement && Advertisement.IsReady("rewardedVideoZone"))
        {
            StartCoroutine(Wait_For_Ad());
            Advertisement.Show("rewardedVideoZone");
        }
        else if (statement && Advertisement.IsReady())
        {
            StartCoroutine(Wait_For_Ad());
            Advertisement.Show();
        }
        else
        {
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 50) + lastMissionCost);

            StartCoroutine(Change_Coins(playerCoinsText, PlayerPrefs.GetInt("Coins")));
        }
    }
    private IEnumerator Wait_For_Ad()
    {
        if (Advertisement.isShowing)
        {
            yield return null;
        }

        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 50) + lastMissionCost * 2);

        StartCoroutine(Change_Coins(playerCoinsText, PlayerPrefs.GetInt("Coins")));
    }
    private IEnumerator Change_Coins(Text text, int coins)
    {
        // Counts the shown number up by one every 0.05 s until its text equals the target, so 50
        // to 62 takes 12 steps, about 0.6 s. It only counts upward, so the text must hold an
        // integer no greater than coins.
        while (text.text != coins.ToString())
        {
            text.text = (int.Parse(text.text) + 1).ToString();
            yield return new WaitForSeconds(0.05f);
        }
    }

    void Update()
    {
        Instantiate_Destroy_People();
        Set_Direction();
        Set_On_Off_Lines();

        if (car != null)
        {
            if (!isInSetSpeedRangeCoroutine)
            {
                StartCoroutine(Set_Speed_Range());
            }
        }
        else
        {
            speedometer.enabled = false;
            range.enabled = false;
            speed.enabled = false;
        }

        if (missionTaken == null && missionToTake == null && car != null)
        {
            // The assignment inside the test stores the first mission in range; a passenger
            // already knocked over is dropped and searched for again next frame.
            if ((missionToTake = Get_Mission_To_Take(minDistanceMission)) != null)
            {
                if (missionToTake.person != null && missionToTake.person.GetComponent<PersonCollider>().wasHit)
                {
                    missionToTake = null;
                }
                else
                {
                    Move_In_TakePassengerPanel();
                }
            }
        }

        if (missionTaken == null && missionToTake != null && car != null)
        {
            if (Vector3.Distance(car.transform.position, missionToTake.startPosition) > minDistanceMission || missionToTake.person.GetComponent<PersonCollider>().wasHit)
            {
                Move_Out_TakePassengerPanel();
                missionToTake = null;
            }
        }

        // Delivery needs a speed of exactly 0 and the car within 10 units of the drop-off. The
        // reward is stored for Watch_Ad, the particles stop and a PersonController marked
        // destroyThis appears there.
        if (missionTaken != null && car.GetComponent<CarController>().Get_Speed() == 0 && Vector3.Distance(car.transform.position, missionTaken.endPosition) < minDistanceMission)
        {
            Move_In_CongratsPanel(missionTaken.cost);

            directionTransform.gameObject.SetActive(false);
            lastMissionCost = missionTaken.cost;

            missionTaken.Set_Active_ParticleSystem_EndPosition(false);
            PersonController p = Instantiate(personToInstantiate);
            p.randomPerson = randomPerson;
            p.transform.position = missionTaken.endPosition;
            p.destroyThis = true;

            missionTaken = null;
        }
    }

    private void Set_On_Off_Lines()
    {
        foreach (DrawBezierCurve line in lines)
        {
            if (Vector3.Distance(transform.position, line.transform.position) > distanceFromCameraToSetOffLine)
            {
                line.gameObject.SetActive(false);
                line.isSetOff = true;
            }
            else
            {
                line.gameObject.SetActive(true);
                line.isSetOff = false;
            }
        }
    }

    /// <summary>
    /// Returns the first mission in list order, not the nearest, whose passenger exists and whose
    /// pickup is closer than minDistance; null if none.
    /// </summary>
    private Mission Get_Mission_To_Take(float minDistance)
    {
        foreach (Mission m in missions)
        {
            if (m.person != null && Vector3.Distance(car.transform.position, m.startPosition) < minDistance)
            {
                return m;
            }
        }
        return null;
    }

    public void Load_Menu_Level()
    {
        Application.LoadLevel("Menu");
    }

    private void Instantiate_Destroy_People()
    {
        // Distance is measured from the empty pickup point, or from the passenger once one exists.
        // At exactly minDistanceNotSpawn neither branch runs.
        foreach (Mission m in missions)
        {
            Vector3 pos;
            if (m.person == null)
            {
                pos = m.startPosition;
            }
            else
            {
                pos = m.person.transform.position;
            }

            if (Vector3.Distance(transform.position, pos) < minDistanceNotSpawn && m.person == null && missionTaken == null)
            {
                // The pickup point's children are the pool of people; one is chosen at random and
                // reset to the pickup's origin, scale 0.7 and zero rotation.
                Transform pickupPoint = m.missionRef.GetChild(0);
                GameObject newPerson = pickupPoint.GetChild(Random.Range(0, pickupPoint.childCount)).gameObject;
                m.Set_Person(newPerson);

                m.person.transform.localPosition = Vector3.zero;
                m.person.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                m.person.transform.localEulerAngles = Vector3.zero;

                m.Set_Person_Animation();
            }
            else if (Vector3.Distance(transform.position, pos) > minDistanceNotSpawn && m.person != null)
            {
                // The person goes back to its pickup without the hit, collider and rigidbody that
                // Set_Person gave it, so the next spawn starts without them.
                m.person.gameObject.SetActive(false);
                Destroy(m.person.GetComponent<PersonCollider>());
                Destroy(m.person.GetComponent<BoxCollider>());
                Destroy(m.person.GetComponent<Rigidbody>());
                m.person = null;
            }
        }
    }
}

[System.Serializable]
public class Mission
{
    /// <summary>
    /// First child is the pickup, whose children are the people to choose from; second child is the
    /// drop-off, whose first child holds the ParticleSystem.
    /// </summary>
    public Transform missionRef;
    public GameObject person;
    private int calculatedCost;

    public Mission(Transform missionRef)
    {
        this.missionRef = missionRef;
    }

    public void Set_Person(GameObject person)
    {
        // Parents the person to the pickup and adds PersonCollider, marked as a mission person so
        // it turns to face the car.
        person.transform.parent = missionRef.GetChild(0);

        person.AddComponent<PersonCollider>();
        person.GetComponent<PersonCollider>().person = person.transform;

        person.GetComponent<PersonCollider>().isMission = true;

        person.SetActive(true);

        this.person = person;
    }
    public void Set_Person_Animation()
    {
        if (person != null)
        {
            person.GetComponent<Animator>().Play("Idle_Wave");
        }
    }

    public Vector3 startPosition { get { return missionRef.GetChild(0).position; } }
    public Vector3 endPosition { get { return missionRef.GetChild(1).position; } }
    public int distance { get { return (int)Vector3.Distance(startPosition, endPosition); } }
    public int cost
    {
        get
        {
            if (calculatedCost != 0)
            {
                return calculatedCost;
            }

            // Divides the distance by a random 3.5 to 4.5 and truncates, so 100 units gives 22 to
            // 28 coins; caching keeps the offered cost and the reward equal. A result of 0, as for
            // distances under 4, is not cached and each read draws again.
            return calculatedCost = (int)(distance / Random.Range(3.5f, 4.5f));
        }
    }

    public void Set_Active_ParticleSystem_EndPosition(bool active)
    {
        if (active)
        {
            missionRef.GetChild(1).GetChild(0).GetComponent<ParticleSystem>().Play();
        }
        else
        {
            missionRef.GetChild(1).GetChild(0).GetComponent<ParticleSystem>().Stop();
        }
    }
}
