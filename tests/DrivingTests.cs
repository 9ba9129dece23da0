/*
 * Plays the game through Run's command strings and asserts on the scene afterward: the chosen taxi
 * and saved settings, driving, braking and engine pitch, arrow, wheel and tilt steering, the
 * camera, the map and crash sounds. Commands run in the order given and only "frames N" advances
 * time, so the frame counts set how far speeds, angles and timers have run when the asserts read
 * them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrivingTests {
	/// <summary>
	/// Fetched afresh on each use, so it follows whatever object Run.Taxi holds at that moment.
	/// </summary>
	static CarController Car => Run.Taxi.GetComponent<CarController>();

	// Job 10.
	[Fact]
	public void TheSelectedCarAppearsAtASpawnPointWithTheSavedSettings () {
		Run.Launch();
		// The slider values 500 and 25 set here are what the asserts below find as the main
		// camera's far clip plane and Main's car limit.
		Run.Commands("call Camera Next_Car", "call Camera Buy_Car", "call Camera Select_Car",
			"set FieldOfViewSlider 500", "call Camera On_FieldOfView_Slider_Change FieldOfViewValue",
			"set CarDensitySlider 25", "call Camera On_Density_Slider_Change CarDensityValue", "call Camera Start_Game", "frames 1");
		Assert.Equal("Taxi1(Clone)", Run.Taxi.name);
		Assert.Contains(new[] { "Spawn0", "Spawn1" }, s => Run.Find(s).transform.position == Run.Taxi.transform.position);
		Assert.Equal(500, Camera.main.farClipPlane);
		Assert.Equal(25, Run.Main.maxAmountOfCars);
		Assert.Equal("10", Run.Text("Coins"));
		Run.Main.car = null;
		Run.Commands("frames 1");
		Assert.False(Run.Get<Image>("Speedometer").enabled);
		Assert.False(Run.Get<Text>("Speed").enabled);
	}

	// Job 11.
	[Fact]
	public void TheAxesDriveSteerAndBrakeTheTaxi () {
		Run.Game();
		Transform taxi = Run.Taxi.transform;
		// Holding forward for 100 frames should reach about 21 and show range 2, the band whose
		// pitch formula in the pitch test starts at speed 20.
		Run.Commands("axis Vertical 1", "frames 100");
		Assert.InRange(taxi.position.z, 5, 7);
		Assert.InRange(Car.Get_Speed(), 20, 22);
		Assert.InRange(int.Parse(Run.Text("Speed")), 19, 22);
		Assert.Equal("2", Run.Text("Range"));
		Run.Commands("axis Horizontal 1", "frames 20");
		Assert.Equal(30, Car.axleInfos[0].leftWheel.steerAngle);
		Assert.InRange(taxi.eulerAngles.y, 1, 90);
		// Pulling back while moving forward acts as a brake: after 60 frames both speed and body
		// velocity are zero, not reversed.
		Run.Commands("axis Horizontal 0", "axis Vertical -1", "frames 60");
		Assert.Equal(0, Car.Get_Speed());
		Assert.Equal(0, taxi.GetComponent<Rigidbody>().velocity.magnitude);
	}

	[Fact]
	public void ReversingStopsAtTheFirstSpeedBandAndPressingOnAfterABrakeHoldsTheCar () {
		Run.Game();
		// From rest, reverse tops out at -20 for all 200 frames; forward then brakes to 0 and
		// holds there, and only letting the axis go for a frame and pressing again moves the car
		// forward.
		Run.Commands("axis Vertical -1", "frames 200");
		Assert.Equal(-20, Car.Get_Speed());
		Run.Commands("axis Vertical 1", "frames 200");
		Assert.Equal(0, Car.Get_Speed());
		Run.Commands("axis Vertical 0", "frames 1", "axis Vertical 1", "frames 50");
		Assert.True(Car.Get_Speed() > 0);
	}

	[Fact]
	public void TheEnginePitchClimbsWithinEachSpeedBandAndIsHighestAtTopSpeed () {
		Run.Game();
		CarAudio audio = Run.Taxi.GetComponent<CarAudio>();
		Run.Commands("axis Vertical 1", "frames 100");
		int speed = Car.Get_Speed();
		Assert.Equal(2, audio.Get_Range());
		// At speed 30, for example, the expected pitch is 0.7 / 20 * 10 + 0.8 = 1.15, so each band
		// climbs from 0.8 toward 1.5.
		Assert.Equal(0.7f / 20 * (speed - 20) + 0.8f, audio.carSound.pitch, 4);
		Run.Commands("frames 500");
		Assert.Equal(100, Car.Get_Speed());
		Assert.Equal(5, audio.Get_Range());
		Assert.Equal(1.5f, audio.carSound.pitch);
	}

	// Job 12.
	[Fact]
	public void TheArrowsEaseTheSteeringTowardsTheirSide () {
		Run.Game();
		// Easing reaches 0.4 after ten frames, 0.04 a frame, and full lock of 30 degrees by sixty.
		Run.Commands("call SteeringWheel On_Click_Right_Down RightArrow", "frames 10");
		Assert.Equal(0.4f, SteeringScript.steeringMobile, 3);
		Run.Commands("frames 50");
		Assert.Equal(30, Car.axleInfos[0].leftWheel.steerAngle);
		Run.Commands("call SteeringWheel On_Click_Right_Up RightArrow", "call SteeringWheel On_Click_Left_Down LeftArrow", "frames 100");
		Assert.Equal(-1, SteeringScript.steeringMobile);
		Assert.Equal("leftNormal", Run.Get<Image>("LeftArrow").sprite.name);
	}

	[Fact]
	public void TheWheelFollowsATouchDragUpToItsStopAndTurnsBackFromIt () {
		Run.Launch();
		Run.Commands("call Camera Set_Steering wheel", "call Camera Start_Game", "frames 1",
			"touch 250 150", "call SteeringWheel On_Click_Wheel_Down", "touch 150 250", "frames 1");
		Transform wheel = Run.Find("SteeringWheel").transform;
		// The touches fit a wheel centred at (150, 150): from (250, 150) to (150, 250) is a
		// quarter turn, and -90 / 160 gives -0.5625, the angle-to-steering rule the next test also
		// checks.
		Assert.Equal(90, wheel.eulerAngles.z, 2);
		Assert.Equal(-0.5625f, SteeringScript.steeringMobile, 3);
		Run.Commands("touch 50 155", "frames 1");
		Assert.Equal(160, wheel.eulerAngles.z, 2);
		Run.Commands("touch 250 159", "frames 1");
		// (250, 159) is (100, 9) from that centre, about 5.1 degrees, so the wheel turns straight
		// back from its 160 degree stop.
		Assert.InRange(wheel.eulerAngles.z, 5, 5.2f);
	}

	[Fact]
	public void TheWheelKeepsItsFingerStopsOnTheSideTurnedToAndSteersAsItTurnsBack () {
		Run.Launch();
		Run.Commands("call Camera Set_Steering wheel", "call Camera Start_Game", "frames 1");
		// The first finger is off the wheel; the press should take the second, and dragging it
		// still turns the wheel once the first is removed.
		Input.touches.Add(new Touch { position = new Vector2(600, 100) });
		Input.touches.Add(new Touch { position = new Vector2(250, 150) });
		Run.Commands("call SteeringWheel On_Click_Wheel_Down", "frames 1");
		Input.touches.RemoveAt(0);
		Run.Commands("touch 150 250", "frames 1");
		Transform wheel = Run.Find("SteeringWheel").transform;
		Assert.Equal(90, wheel.eulerAngles.z, 2);
		Run.Commands("untouch", "frames 1", "touch 250 150", "call SteeringWheel On_Click_Wheel_Down", "touch 250 141", "frames 1", "touch 167.4 248.5", "frames 1");
		Assert.Equal(160, wheel.eulerAngles.z, 2);
		Run.Commands("untouch", "call SteeringWheel On_Click_Wheel_Up", "axis Vertical 1", "frames 100");
		Assert.InRange(wheel.eulerAngles.z, 1, 159);
		Assert.Equal(-wheel.eulerAngles.z / 160, SteeringScript.steeringMobile, 3);
	}

	[Fact]
	public void TheAccelerometerTiltSteers () {
		Run.Launch();
		Run.Commands("call Camera Set_Steering accelerometer", "call Camera Start_Game", "frames 1", "tilt 0.3", "frames 1");
		Assert.Equal(0.3f, SteeringScript.steeringMobile, 3);
		// In tilt mode the 0.3 tilt becomes the steering value directly and the wheel image is
		// hidden.
		Assert.False(Run.Get<Image>("SteeringWheel").enabled);
	}

	// Job 18.
	[Fact]
	public void TheCameraFollowsBehindTheCarAndTurnsRoundWhenItReverses () {
		Run.Launch();
		Run.Commands("set CarCameraDistanceSlider 7", "call Camera On_CarCameraDistance_Slider_Change CarCameraDistanceValue",
			"call Camera Start_Game", "frames 1", "axis Vertical 1", "frames 100");
		Transform taxi = Run.Taxi.transform, camera = Camera.main.transform;
		// With distance 7 the camera is expected 2 up and 7 behind a taxi heading along +z, within
		// 0.1.
		Assert.InRange(Vector3.Distance(camera.position, taxi.position + new Vector3(0, 2, -7)), 0, 0.1f);
		Run.Commands("axis Vertical -1", "frames 60", "axis Vertical 0", "frames 1", "axis Vertical -1", "frames 200");
		Assert.True(camera.position.z > taxi.position.z);
	}

	[Fact]
	public void TheCameraKeepsOffAWall () {
		Run.Game();
		Run.Commands("frames 5");
		Vector3 before = Camera.main.transform.position;
		Transform wall = Run.Find("Wall").transform;
		// The wall sits 1.9 above the camera's spot, turned a quarter turn about y; the taxi must
		// drive on while the camera does not move at all.
		wall.position = before + new Vector3(0, 1.9f, 0);
		wall.rotation = Quaternion.Euler(0, 90, 0);
		Run.Commands("axis Vertical 1", "frames 50");
		Assert.True(Run.Taxi.transform.position.z > 1);
		Assert.True(Camera.main.transform.position == before);
	}

	[Fact]
	public void PressingOnTheCarAndDraggingOrbitsTheCameraUntilRelease () {
		Run.Game();
		Run.Commands("frames 5", "mouse 640 360", "press", "call Camera On_Click_Rotate_Camera_Around_Car");
		Assert.True(CarCamera.rotateAroundCar);
		Vector3 before = Camera.main.transform.position;
		Run.Commands("mouse 840 360", "frames 30");
		Assert.True(Vector3.Distance(before, Camera.main.transform.position) > 1);
		Run.Commands("release", "frames 1");
		Assert.False(CarCamera.rotateAroundCar);
		Assert.Null(Camera.main.transform.parent);
	}

	// Job 19.
	[Fact]
	public void TheMapTogglesPansOnADragAndHidesTheControls () {
		Run.Game();
		Run.Commands("call MapCamera On_Map_Click", "mouse 100 100", "press", "frames 1", "mouse 140 120", "frames 1");
		Assert.True(Run.Find("MapCamera").transform.position == new Vector3(-10, 50, -5));
		Assert.All(new[] { "SteeringWheel", "LeftArrow", "RightArrow", "ForwardButton", "BackButton" }, c => Assert.False(Run.Get<Image>(c).enabled));
		Run.Commands("release", "call MapCamera On_Map_Click", "frames 1");
		Assert.False(MapCamera.isOnMap);
		Assert.True(Run.Get<Image>("LeftArrow").enabled);
		Assert.True(Run.Get<Image>("ForwardButton").enabled);
	}

	// Job 20.
	[Fact]
	public void ACrashLeavesACrashSoundAndAHitPersonAPersonHitSoundForThreeSeconds () {
		Run.Game();
		Transform taxi = Run.Taxi.transform;
		Run.Commands("axis Vertical -1", "frames 160");
		Assert.NotNull(Run.Find("CrashSound(Clone)"));
		Run.Commands("axis Vertical 0", "frames 150");
		Assert.Null(Run.Find("CrashSound(Clone)"));
		GameObject walker = new[] { "CrossingPerson0", "CrossingPerson1" }.Select(Run.Find).Single(g => g.activeSelf);
		// The taxi is put onto the walker to force the hit rather than driving to it.
		taxi.position = walker.transform.position;
		Run.Commands("frames 2");
		Assert.NotNull(Run.Find("PersonHitSound(Clone)"));
		Run.Commands("frames 150");
		Assert.Null(Run.Find("PersonHitSound(Clone)"));
	}
}
