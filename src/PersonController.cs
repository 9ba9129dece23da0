/*
 * Runs one pedestrian for the object it sits on. Child 0 is the start point and child 1 is the end
 * point; the start point's children form the pool of person models. When the start point comes
 * within MainScript's distanceFromCameraToSetOffLine of the camera, one model is enabled with a
 * random Speed_f. Each time it gets near toGo, it pauses, turns 180 degrees and heads back. Once
 * the model is beyond that distance, it is disabled and its added components are removed, or the
 * whole object is destroyed if destroyThis is set.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PersonController : MonoBehaviour {

	private Transform startPosition;
	private Transform endPosition;
	private Transform toGo;
	private GameObject person;

	private MainScript mainScript;
	private List<GameObject> persons = new List<GameObject>();
	public bool destroyThis = false;
	public int randomPerson = -1;

	void Awake () {
		// Camera.main must carry MainScript, because its position and distance drive spawning and
		// despawning.
		mainScript = Camera.main.GetComponent<MainScript>();

		// Child order matters: child 0 is the start and holds the models, child 1 is the end.
		startPosition = transform.GetChild(0);
		endPosition = transform.GetChild(1);
		toGo = endPosition;

		for(int i = 0; i < startPosition.childCount; i++) {
			persons.Add(startPosition.GetChild(i).gameObject);
		}
	}

	void Update () {
		// Spawning is measured from the start point and despawning from the model itself.
		if(Time.timeSinceLevelLoad > 0.5f && person == null && Vector3.Distance(startPosition.transform.position, mainScript.transform.position) < mainScript.distanceFromCameraToSetOffLine) {
			Enable_Person();
		}
		if(person != null && Vector3.Distance(person.transform.position, mainScript.transform.position) > mainScript.distanceFromCameraToSetOffLine) {
			if(destroyThis) {
				Destroy(this.gameObject);
				return;
			} else {
				Disable_Person();
			}
		}
		/*Movement*/
		if(person != null && person.GetComponent<PersonCollider>() != null && person.GetComponent<PersonCollider>().wasHit == false && Vector3.Distance(person.transform.position, toGo.position) < 1f) { //Start walking to other side
			// Within 1 unit of the target, the target flips between start and end. A model that
			// has been hit never turns.
			toGo = toGo != startPosition ? startPosition : endPosition;

			/*Stop*/
			person.GetComponent<Animator>().SetFloat("Speed_f", 0f);

			// After a 1 s wait, the model turns 180 degrees over one second. When the turn plays,
			// speed gets a new random value between 0.3 and 1.2 and local x is set back to 0.
			person.transform.DOLocalRotate(new Vector3(person.transform.localEulerAngles.x, person.transform.localEulerAngles.y + 180f, person.transform.localEulerAngles.z), 1f).SetDelay(1f).SetEase(Ease.InCirc).OnPlay(() => {
				person.GetComponent<Animator>().SetFloat("Speed_f", Random.Range(0.3f, 1.2f));
				person.transform.localPosition = new Vector3(0f, person.transform.localPosition.y, person.transform.localPosition.z);
			}).OnComplete(() => {
				person.transform.localPosition = new Vector3(0f, person.transform.localPosition.y, person.transform.localPosition.z);
			});

		}
		// Once PersonCollider reports a hit, every tween on the model is killed on each frame,
		// including a pending turn.
		if(person != null && person.GetComponent<PersonCollider>() != null && person.GetComponent<PersonCollider>().wasHit == true) {
			person.transform.DOKill();
		}
	}

	private void Disable_Person () {
		// Undoes Enable_Person and strips components if present, so the pooled model starts clean
		// next time.
		person.SetActive(false);

		/*Reset Animator and kill tween*/
		person.GetComponent<Animator>().SetFloat("Speed_f", 0f);
		person.transform.DOKill();

		/*Destroy componenets*/
		if(person.GetComponent<PersonCollider>() != null) {
			Destroy(person.GetComponent<PersonCollider>());
		}
		if(person.GetComponent<BoxCollider>() != null) {
			Destroy(person.GetComponent<BoxCollider>());
		}
		if(person.GetComponent<Rigidbody>() != null) {
			Destroy(person.GetComponent<Rigidbody>());
		}

		// Clearing person lets Update spawn again when the start point is near.
		person = null;
	}

	private void Enable_Person () {
		/*Random person selection from the list*/
		randomPerson = randomPerson != -1 ? randomPerson : Random.Range(0, persons.Count);
		person = persons[randomPerson];
		randomPerson = -1;

		/*Seting position*/
		person.transform.localPosition = Vector3.zero;
		person.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		person.transform.localEulerAngles = Vector3.zero;

		person.SetActive(true);

		/*Settings animator*/
		person.GetComponent<Animator>().SetFloat("Speed_f", Random.Range(0.3f, 1.2f));

		/*Adding components*/
		person.AddComponent<PersonCollider>();

	}

	private string Get_Random_PersonState () {
		// The range starts at -1 (None) and covers as many values as the enum has, so every
		// state, None included, can come out.
		return ((PersonState)(Random.Range(-1, System.Enum.GetValues(typeof(PersonState)).Length - 1))).ToString();
	}

}
public enum PersonState {
	None				= -1,
	Idle_SittingOnGround = 0,
	Idle_WipeMouth = 1
}
