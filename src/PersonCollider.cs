/*
 * Makes a person something cars can knock over. Awake adds a kinematic, gravity-free Rigidbody and
 * a trigger box 1 by 2 by 1 raised one unit; the first Player or tagAICar to enter hands it to
 * physics, makes the box solid, plays one of two animations at random and sets wasHit, which
 * MainScript reads to drop an offered ride.
 */
using UnityEngine;

public class PersonCollider : MonoBehaviour
{
    public bool wasHit;
    public Transform person;
    private Rigidbody rigidBody;

    public BoxCollider boxCollider;

    public bool isMission;
    private Transform carInGame;

    void Awake()
    {
        wasHit = false;

        rigidBody = gameObject.AddComponent<Rigidbody>();

        // AddComponent gives null when a Rigidbody already exists, so the existing one is used.
        if (rigidBody == null)
        {
            rigidBody = GetComponent<Rigidbody>();
        }

        rigidBody.isKinematic = true;
        rigidBody.useGravity = false;

        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;

        boxCollider.center = new Vector3(0, 1, 0);
        boxCollider.size = new Vector3(1, 2, 1);
    }

    void Update()
    {
        if (isMission)
        {
            if (carInGame == null)
            {
                carInGame = Camera.main.GetComponent<MainScript>().car.transform;
            }

            transform.LookAt(carInGame);
            // Only the yaw is kept, so the person turns toward the car without tilting.
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, transform.localEulerAngles.z);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (wasHit)
            return;
        if (other.tag == "Player" || other.tag == "tagAICar")
        {
            rigidBody.isKinematic = false;
            rigidBody.useGravity = true;

            boxCollider.isTrigger = false;

            if (Random.Range(0, 2) == 1)
            {
                GetComponent<Animator>().Play("Idle");
            }
            else
            {
                GetComponent<Animator>().Play("Death_01");
            }

            GetComponent<Animator>().SetFloat("Speed_f", 0);

            wasHit = true;
        }
    }
}
