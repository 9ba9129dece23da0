/*
 * Runs a menu scene. On first launch it writes default coins, car ownership, steering and camera
 * settings to PlayerPrefs, then loads them into the UI. The object carrying this script moves
 * between the poses in panels: Change_Panel hides the current panel and changes the index, and
 * Update notices the new target and tweens toward it. Next_Car and Prev_Car cycle the displayed
 * model, while Set_Car rebuilds the stats text and the Buy and Select buttons from the HasCarN
 * flags. Buy_Car and Select_Car write back to PlayerPrefs, which is the state these methods share.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System;

/// <summary>
/// Pairs a panel with the position and rotation the menu object is tweened to before that panel is
/// shown.
/// </summary>
[Serializable]
public class PanelGame {
	public GameObject panel;
	public Vector3 pos;
	public Vector3 euler;
}
[Serializable]
public class PlayerCar {
	public GameObject car;
	public int price;
	public int acceleration;
	public int maxSpeed;
	public int brake;
}

public class MenuScript : MonoBehaviour {
	
	public List<PanelGame> panels = new List<PanelGame>();
	public Transform carRotate;
	/// <summary>
	/// currentPanel indexes panels. currentCar is the model on display and selectedCar is the one
	/// saved as SelectedCar; the two differ while the player browses.
	/// </summary>
	private int currentPanel = 0;
	private int currentCar = 0;
	private int selectedCar = 0;
	public List<PlayerCar> cars = new List<PlayerCar>();

	public Text classification;
	public Text playerCoins;

	public GameObject buy;
	public GameObject select;

	public Sprite wheelNormal;
	public Sprite wheelSelected;
	public Sprite arrowsNormal;
	public Sprite arrowsSelected;
	public Sprite accelerometerNormal;
	public Sprite accelerometerSelected;
	public Image wheelSteering;
	public Image arrowsSteering;
	public Image accelerometerSteering;
	
	public Slider carDensitySlider;
	public Slider fieldOfViewSlider;
	public Slider carCameraDistanceSlider;
	public Slider carCameraHeightSlider;
	public Text textValueSliderCarDensity;
	public Text textValueSliderfieldOfView;
	public Text textValueSliderCarCameraDistance;
	public Text textValueSliderCarCameraHeight;

	void Awake () {
		// A missing key reads as "true", so defaults are written on the first run only; clearing
		// the flag stops later launches from resetting coins and ownership.
		if(PlayerPrefs.GetString("IsFirstTime", "true") == "true") {
			PlayerPrefs.SetString("IsFirstTime", "false");
			PlayerPrefs.SetInt("Coins", 50);
			PlayerPrefs.SetString("HasCar0", "true");
			PlayerPrefs.SetString("HasCar1", "false");
			PlayerPrefs.SetString("HasCar2", "false");
			PlayerPrefs.SetString("HasCar3", "false");
			PlayerPrefs.SetString("HasCar4", "false");
			PlayerPrefs.SetInt("SelectedCar", 0);
			PlayerPrefs.SetString("Steering", "arrows");
			PlayerPrefs.SetInt("CarDensity", 40);
			PlayerPrefs.SetInt("FieldOfView", 300);
			PlayerPrefs.SetInt("CarCameraDistance", 5);
			PlayerPrefs.SetInt("CarCameraHeight", 2);
		}
		playerCoins.text = PlayerPrefs.GetInt("Coins").ToString();
		selectedCar = PlayerPrefs.GetInt("SelectedCar");
		// Browsing starts on the saved car, so Set_Car hides Select for it at startup.
		currentCar = selectedCar;

		Init_Settings();
		Set_Car();

		// Next_Car and Prev_Car deactivate the old model before activating the new one, which
		// keeps one car visible at a time.
		cars[currentCar].car.SetActive(true);

		/*Going to the first position*/
		transform.DOMove(panels[currentPanel].pos, 1f).SetEase(Ease.OutExpo).SetDelay(0.5f);
		// Update does nothing for the first 0.5 s of level time, which matches this delay.
		transform.DORotate(panels[currentPanel].euler, 1f).SetEase(Ease.OutExpo).SetDelay(0.5f);
	}

	void Update () {
		if(Time.timeSinceLevelLoad > 0.5f) {
			// After Change_Panel picks a new index, the object is more than 0.5 units from the
			// target, so a one-second move and rotate starts. The IsTweening check stops a new
			// tween from starting on every frame while one is running.
			if(Vector3.Distance(transform.position, panels[currentPanel].pos) > 0.5f && DG.Tweening.DOTween.IsTweening(transform) == false) {
				transform.DOMove(panels[currentPanel].pos, 1f).SetEase(Ease.OutExpo);
				transform.DORotate(panels[currentPanel].euler, 1f).SetEase(Ease.OutExpo);
			}
			/*Activate settings*/
			if(DG.Tweening.DOTween.IsTweening(transform) == false) {
				// The panel appears only once no tween runs on the transform, so it shows after
				// the object arrives.
				panels[currentPanel].panel.SetActive(true);
			}
			/*Rotate the car*/
			if(currentPanel == 1) {
				// On panel 1 the car turns half a degree per frame around its own up axis, so the
				// spin speed depends on frame rate.
				carRotate.Rotate(carRotate.up, -0.5f);
			}
		}
	}

	/// <summary>
	/// Labels use "F0" so they show whole numbers, the same as the saved integer values.
	/// </summary>
	private void Init_Settings () {
		Set_Steering(PlayerPrefs.GetString("Steering"));
		carDensitySlider.value = PlayerPrefs.GetInt("CarDensity");
		fieldOfViewSlider.value = PlayerPrefs.GetInt("FieldOfView");
		carCameraDistanceSlider.value = PlayerPrefs.GetInt("CarCameraDistance");
		carCameraHeightSlider.value = PlayerPrefs.GetInt("CarCameraHeight");
		textValueSliderCarDensity.text = carDensitySlider.value.ToString("F0");
		textValueSliderfieldOfView.text = fieldOfViewSlider.value.ToString("F0");
		textValueSliderCarCameraDistance.text = carCameraDistanceSlider.value.ToString("F0");
		textValueSliderCarCameraHeight.text = carCameraHeightSlider.value.ToString("F0");
	}

	/// <summary>
	/// Values are cut to int before saving and display, so a slider at 40.7 stores and shows 40.
	/// The other three handlers work the same way.
	/// </summary>
	public void On_Density_Slider_Change (Text text) {
		PlayerPrefs.SetInt("CarDensity", (int)carDensitySlider.value);
		text.text = ((int)carDensitySlider.value).ToString();
	}
	public void On_FieldOfView_Slider_Change (Text text) {
		PlayerPrefs.SetInt("FieldOfView", (int)fieldOfViewSlider.value);
		text.text = ((int)fieldOfViewSlider.value).ToString();
	}
	public void On_CarCameraDistance_Slider_Change (Text text) {
		PlayerPrefs.SetInt("CarCameraDistance", (int)carCameraDistanceSlider.value);
		text.text = ((int)carCameraDistanceSlider.value).ToString();
	}
	public void On_CarCameraHeight_Slider_Change (Text text) {
		PlayerPrefs.SetInt("CarCameraHeight", (int)carCameraHeightSlider.value);
		text.text = ((int)carCameraHeightSlider.value).ToString();
	}

	/// <summary>
	/// The choice is saved before the sprites change. Any string other than the three cases is
	/// still saved but leaves every sprite unchanged.
	/// </summary>
	public void Set_Steering (string type) {
		PlayerPrefs.SetString("Steering", type);
		switch (type) {
			case "wheel" :
				wheelSteering.sprite = wheelSelected;
				arrowsSteering.sprite = arrowsNormal;
				accelerometerSteering.sprite = accelerometerNormal;
				break;
			case "arrows" :
				wheelSteering.sprite = wheelNormal;
				arrowsSteering.sprite = arrowsSelected;
				accelerometerSteering.sprite = accelerometerNormal;
				break;
			case "accelerometer" :
				wheelSteering.sprite = wheelNormal;
				arrowsSteering.sprite = arrowsNormal;
				accelerometerSteering.sprite = accelerometerSelected;
				break;
		}
	}

	/*START GAME*/
	public void Start_Game () {
		Application.LoadLevel("Game");
	}

	/*PANEL*/
	public void Change_Panel (int toPanel) {
		// The panel being left hides at once; the next one is shown by Update after the tween
		// ends.
		panels[currentPanel].panel.SetActive(false);
		currentPanel = toPanel;
	}

	/*CAR*/
	public void Next_Car () {
		cars[currentCar].car.SetActive(false);
		currentCar++;
		// Wraps forward: with five cars, index 4 goes to 0.
		currentCar = currentCar == cars.Count ? 0 : currentCar;
		cars[currentCar].car.SetActive(true);

		Set_Car();
	}
	public void Prev_Car () {
		cars[currentCar].car.SetActive(false);
		currentCar--;
		// Wraps backward: index 0 goes to cars.Count - 1.
		currentCar = currentCar == -1 ? cars.Count - 1 : currentCar;
		cars[currentCar].car.SetActive(true);

		Set_Car();
	}
	
	private void Set_Car () {
		classification.text = "Acceleration: " + cars[currentCar].acceleration + "\nSpeed: " + cars[currentCar].maxSpeed + "\nBrake: " + cars[currentCar].brake + "\nPrice: " + cars[currentCar].price;

		// An owned car shows Select only if it is not already the saved choice. An unowned car
		// shows only Buy.
		if(PlayerPrefs.GetString("HasCar" + currentCar) == "true") {
			if(selectedCar != currentCar) {
				select.SetActive(true);
			} else {
				select.SetActive(false);
			}
			buy.SetActive(false);
		} else {
			select.SetActive(false);
			buy.SetActive(true);
		}
	}
	public void Buy_Car () {
		// Equal coins are enough: 50 coins buy a 50-coin car and leave 0. If coins fall short,
		// nothing changes.
		if(PlayerPrefs.GetInt("Coins") >= cars[currentCar].price) {
			PlayerPrefs.SetString("HasCar" + currentCar, "true");
			PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") - cars[currentCar].price);
			playerCoins.text = PlayerPrefs.GetInt("Coins").ToString();

			Set_Car();
		}
	}
	public void Select_Car () {
		// Stops an unowned car from being saved as the selection.
		if(PlayerPrefs.GetString("HasCar" + currentCar) == "true") {
			selectedCar = currentCar;
			PlayerPrefs.SetInt("SelectedCar", selectedCar);

			Set_Car();
		}
	}

	/// <summary>
	/// Show and Hide change only whether the label is visible, not its text.
	/// </summary>
	public void Show_Slider_Value (Text text) {
		text.enabled = true;
	}
	public void Hide_Slider_Value (Text text) {
		text.enabled = false;
	}
}
