/*
 * Wraps one traffic light and the lanes it controls. Its three children are taken in order as
 * green, yellow and red; each state deactivates the child for that state, activates the other two,
 * and sets hasGreen on every input lane to true only for green.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Semaphore{

	public GameObject semaphore;
	public List<DrawBezierCurve> inputsLine = new List<DrawBezierCurve>();

	private GameObject green;
	private GameObject yellow;
	private GameObject red;

	public void Init(){
		
		// Child order must be green, yellow, red.
		green = semaphore.transform.GetChild (0).gameObject;
		yellow = semaphore.transform.GetChild (1).gameObject;
		red = semaphore.transform.GetChild (2).gameObject;

		foreach (DrawBezierCurve db in inputsLine) {
			db.hasGreen = false;
		}

		// Every light starts in the red state with its lanes closed.
		Set_Red_On ();
	}

	public void Set_Green_On(){
		green.SetActive(false);
		yellow.SetActive(true);
		red.SetActive(true);

		foreach (DrawBezierCurve db in inputsLine) {
			db.hasGreen = true;
		}
	}

	public void Set_Yellow_On(){
		green.SetActive(true);
		yellow.SetActive(false);
		red.SetActive(true);

		foreach (DrawBezierCurve db in inputsLine) {
			db.hasGreen = false;
		}
	}

	public void Set_Red_On(){
		green.SetActive(true);
		yellow.SetActive(true);
		red.SetActive(false);

		foreach (DrawBezierCurve db in inputsLine) {
			db.hasGreen = false;
		}
	}
}
