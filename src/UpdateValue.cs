/*
 * Shows a slider value times ten as a whole number, starting at "10".
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateValue : MonoBehaviour {
	
	public Text text;

	void Start () {
		text.text = "10";
	}

	public void Update_Text (float value) {
		text.text = (value * 10).ToString("F0");
	}

}
