/*
 * Drives the menu scene through Run's command runner and checks both the visible UI and what is
 * saved in PlayerPrefs. Every test starts from Run.Launch, which wipes the saved prefs, so the
 * expected values are first-launch defaults: 50 coins, with car 0 owned and selected. Menu actions
 * are called by name on the Camera object, and "frames" gives camera moves time to finish before
 * the UI is read.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests {
	/// <summary>
	/// Throws instead of returning false when no object has the name, because Find returns null
	/// then.
	/// </summary>
	static bool Active (string name) { return Run.Find(name).activeSelf; }

	// Job 1.
	[Fact]
	public void FirstLaunchSeedsTheDefaultsAndALaterLaunchKeepsWhatWasSaved () {
		Run.Launch();
		Assert.Equal("50", Run.Text("Coins"));
		Assert.Contains("Price: 0", Run.Text("Classification"));
		Assert.True(Active("Car0"));
		Assert.Equal("true", PlayerPrefs.GetString("HasCar0"));
		Assert.Equal("arrows", PlayerPrefs.GetString("Steering"));
		Assert.Equal(300, PlayerPrefs.GetInt("FieldOfView"));
		Run.Commands("call Camera Next_Car", "call Camera Buy_Car", "call Camera Select_Car");
		// Buying car 1 takes the coins from 50 to 10. Relaunching with Engine.Launch instead of
		// Run.Launch keeps the prefs file, so the saved coins and the selected car must come back.
		Engine.Quit();
		Engine.Launch("Menu");
		Assert.Equal("10", Run.Text("Coins"));
		Assert.True(Active("Car1"));
	}

	// Job 2.
	[Fact]
	public void ChangePanelHidesTheOldPanelAndShowsTheNewOneOnceTheCameraStops () {
		Run.Launch();
		Run.Commands("frames 80");
		Assert.True(Active("MainPanel"));
		Assert.Equal(0, Run.Find("CarRotate").transform.eulerAngles.y);
		// Ten frames in, the camera is still moving and neither panel is shown. Sixty frames later
		// the cars panel is up, the camera is at its target and the display car is turning.
		Run.Commands("call Camera Change_Panel 1", "frames 10");
		Assert.False(Active("MainPanel"));
		Assert.False(Active("CarsPanel"));
		Run.Commands("frames 60");
		Assert.True(Active("CarsPanel"));
		Assert.True(Camera.main.transform.position == new Vector3(0, 2, -6));
		Assert.NotEqual(0, Run.Find("CarRotate").transform.eulerAngles.y);
	}

	// Job 3.
	[Fact]
	public void NextAndPrevCarWrapRoundAndTheStatsAndButtonsFollow () {
		Run.Launch();
		// From car 0, Prev wraps to car 2, which costs 500 and is not owned, so only Buy shows.
		// Next wraps back to car 0, which is owned and selected, so neither button shows.
		Run.Commands("call Camera Prev_Car");
		Assert.True(Active("Car2"));
		Assert.False(Active("Car0"));
		Assert.Contains("Price: 500", Run.Text("Classification"));
		Assert.True(Active("Buy"));
		Assert.False(Active("Select"));
		Run.Commands("call Camera Next_Car");
		Assert.True(Active("Car0"));
		Assert.False(Active("Buy"));
		Assert.False(Active("Select"));
	}

	// Job 4.
	[Fact]
	public void BuyCarPaysThePriceOnlyWhenTheCoinsSuffice () {
		Run.Launch();
		// 500 is more than the 50 starting coins, so nothing changes. A second Prev lands on car
		// 1, and buying it leaves 10.
		Run.Commands("call Camera Prev_Car", "call Camera Buy_Car");
		Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
		Assert.Equal("false", PlayerPrefs.GetString("HasCar2"));
		Run.Commands("call Camera Prev_Car", "call Camera Buy_Car");
		Assert.Equal(10, PlayerPrefs.GetInt("Coins"));
		Assert.Equal("10", Run.Text("Coins"));
		Assert.Equal("true", PlayerPrefs.GetString("HasCar1"));
		Assert.True(Active("Select"));
		Assert.False(Active("Buy"));
	}

	// Job 5.
	[Fact]
	public void SelectCarSelectsAnOwnedCarOnly () {
		Run.Launch();
		// Selecting car 2, which is not owned, is ignored.
		Run.Commands("call Camera Prev_Car", "call Camera Select_Car");
		Assert.Equal(0, PlayerPrefs.GetInt("SelectedCar"));
		Run.Commands("call Camera Prev_Car", "call Camera Buy_Car", "call Camera Select_Car");
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedCar"));
		Assert.False(Active("Select"));
	}

	// Job 6.
	[Fact]
	public void SetSteeringSavesTheChoiceAndHighlightsItsImage () {
		Run.Launch();
		Run.Commands("call Camera Set_Steering wheel");
		Assert.Equal("wheel", PlayerPrefs.GetString("Steering"));
		// Each sprite name is the choice plus Selected or Normal. The previous choice goes back to
		// Normal.
		Assert.Equal("wheelSelected", Run.Get<Image>("WheelSteering").sprite.name);
		Assert.Equal("arrowsNormal", Run.Get<Image>("ArrowsSteering").sprite.name);
		Run.Commands("call Camera Set_Steering accelerometer");
		Assert.Equal("accelerometerSelected", Run.Get<Image>("AccelerometerSteering").sprite.name);
		Assert.Equal("wheelNormal", Run.Get<Image>("WheelSteering").sprite.name);
	}

	// Job 7.
	[Fact]
	public void TheSlidersSaveTheirSettingAndShowTheValue () {
		Run.Launch();
		Assert.Equal("40", Run.Text("CarDensityValue"));
		foreach (var (key, handler) in new[] { ("CarDensity", "Density"), ("FieldOfView", "FieldOfView"), ("CarCameraDistance", "CarCameraDistance"), ("CarCameraHeight", "CarCameraHeight") }) {
			// The Density handler writes the CarDensity key, so the handler and key names differ.
			Run.Commands("set " + key + "Slider 7", "call Camera On_" + handler + "_Slider_Change " + key + "Value");
			Assert.Equal(7, PlayerPrefs.GetInt(key));
			Assert.Equal("7", Run.Text(key + "Value"));
		}
		Run.Commands("call Camera Hide_Slider_Value CarDensityValue");
		Assert.False(Run.Get<Text>("CarDensityValue").enabled);
		Run.Commands("call Camera Show_Slider_Value CarDensityValue");
		Assert.True(Run.Get<Text>("CarDensityValue").enabled);
	}

	// Job 8.
	[Fact]
	public void UpdateValueShowsItsSliderTimesTen () {
		Run.Launch();
		Run.Commands("frames 1");
		Assert.Equal("10", Run.Text("UpdateValue"));
		// 0.55 times ten is 5.5, and the label shows 6.
		Run.Commands("set UpdateValue 0.55", "call UpdateValue Update_Text 0.55");
		Assert.Equal("6", Run.Text("UpdateValue"));
	}

	// Job 9.
	[Fact]
	public void StartGameLoadsTheGameAndLoadMenuLevelTheMenuAgain () {
		Run.Game();
		Assert.NotNull(Camera.main.GetComponent<MainScript>());
		// Load_Menu_Level needs one frame before MenuScript is back on the camera.
		Run.Commands("call Camera Load_Menu_Level", "frames 1");
		Assert.NotNull(Camera.main.GetComponent<MenuScript>());
	}
}
