// The example's two scenes, built in code as Unity's scene files would hold them: the least that
// lets every job run, with blank placeholders for art.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Engine.Load runs each builder with Wake held back and wakes the scene only afterwards, so every
/// field set here is in place before any Awake runs.
/// </summary>
public static class Scenes {
	public static void Register () {
		// These keys are the names that Engine.Launch and Application.LoadLevel take; a name that
		// is not registered makes Engine.Load throw KeyNotFoundException.
		Engine.scenes["Menu"] = Menu;
		Engine.scenes["Game"] = Game;
	}

	static GameObject Obj (string name, Transform parent = null, float x = 0, float y = 0, float z = 0, float yaw = 0) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.position = new Vector3(x, y, z);
		g.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return g;
	}
	static T Add<T> (string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component, new() {
		return Obj(name, parent, x, y, z).AddComponent<T>();
	}
	/// <summary>
	/// Engine.Wake skips inactive objects, so anything hidden while building gets no Awake when the
	/// scene loads.
	/// </summary>
	static GameObject Hidden (GameObject g) {
		g.SetActive(false);
		return g;
	}
	/// <summary>Gives each Sprite field of the script a blank sprite named after the field.</summary>
	static void BlankArt (MonoBehaviour script) {
		// GetFields with no flags finds public fields only, so a private Sprite field is left
		// unset.
		foreach (FieldInfo f in script.GetType().GetFields().Where(f => f.FieldType == typeof(Sprite)))
			f.SetValue(script, new Sprite { name = f.Name });
	}

	static void Menu () {
		GameObject camera = Obj("Camera", null, 0, 1, -20);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		MenuScript menu = camera.AddComponent<MenuScript>();
		Transform canvas = Obj("Canvas").transform;
		// The code below relies on the panels' order: index 0 is Main, 1 is Cars and 2 is
		// Settings.
		menu.panels.Add(new PanelGame { panel = Hidden(Obj("MainPanel", canvas)), pos = new Vector3(0, 1, -10), euler = Vector3.zero });
		menu.panels.Add(new PanelGame { panel = Hidden(Obj("CarsPanel", canvas)), pos = new Vector3(0, 2, -6), euler = new Vector3(15, 0, 0) });
		menu.panels.Add(new PanelGame { panel = Hidden(Obj("SettingsPanel", canvas)), pos = new Vector3(6, 1, -10), euler = new Vector3(0, 30, 0) });
		Transform cars = menu.panels[1].panel.transform, settings = menu.panels[2].panel.transform;

		menu.carRotate = Obj("CarRotate").transform;
		// These are parallel arrays: car i gets prices[i] and speeds[i], with acceleration and
		// brake 5 + i, so Car2 costs 500, accelerates 7, tops out at 180 and brakes 7. The speeds
		// equal the taxis' maxSpeed values in Game.
		int[] prices = { 0, 40, 500 }, speeds = { 100, 120, 180 };
		for (int i = 0; i < prices.Length; i++)
			menu.cars.Add(new PlayerCar { car = Hidden(Obj("Car" + i, menu.carRotate)), price = prices[i], acceleration = 5 + i, maxSpeed = speeds[i], brake = 5 + i });
		menu.classification = Add<Text>("Classification", cars);
		menu.playerCoins = Add<Text>("Coins", canvas);
		menu.buy = Obj("Buy", cars);
		menu.select = Obj("Select", cars);

		// This fills every public Sprite field of the menu script; the Image fields assigned next
		// are not Sprites and are untouched.
		BlankArt(menu);
		menu.wheelSteering = Add<Image>("WheelSteering", settings);
		menu.arrowsSteering = Add<Image>("ArrowsSteering", settings);
		menu.accelerometerSteering = Add<Image>("AccelerometerSteering", settings);

		menu.carDensitySlider = Add<Slider>("CarDensitySlider", settings);
		menu.fieldOfViewSlider = Add<Slider>("FieldOfViewSlider", settings);
		menu.carCameraDistanceSlider = Add<Slider>("CarCameraDistanceSlider", settings);
		menu.carCameraHeightSlider = Add<Slider>("CarCameraHeightSlider", settings);
		menu.textValueSliderCarDensity = Add<Text>("CarDensityValue", settings);
		menu.textValueSliderfieldOfView = Add<Text>("FieldOfViewValue", settings);
		menu.textValueSliderCarCameraDistance = Add<Text>("CarCameraDistanceValue", settings);
		menu.textValueSliderCarCameraHeight = Add<Text>("CarCameraHeightValue", settings);

		GameObject update = Obj("UpdateValue", canvas);
		update.AddComponent<Slider>();
		// The Slider, the Text and the UpdateValue script share one object, and the script's text
		// field is that same Text.
		update.AddComponent<UpdateValue>().text = update.AddComponent<Text>();
	}

	static void Game () {
		GameObject camera = Obj("Camera", null, 0, 2, -5);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		MainScript main = camera.AddComponent<MainScript>();
		main.distanceFromCameraToSetOffLine = 100;
		main.minDistanceNotSpawn = 30;
		CarCamera carCamera = camera.AddComponent<CarCamera>();
		carCamera.rotationTime = 3;
		carCamera.heightTime = 2;
		// The pivot is a child of the camera and is given the same (0, 2, -5) coordinates as the
		// camera itself.
		carCamera.cameraPivot = Obj("CameraPivot", camera.transform, 0, 2, -5);
		// This second Camera sits 50 up and is not tagged MainCamera, so only the first camera
		// carries that tag.
		Add<Camera>("MapCamera", null, 0, 50, 0).gameObject.AddComponent<MapCamera>();

		Transform canvas = Obj("Canvas").transform;
		Add<Image>("BackButton", canvas);
		Add<Image>("ForwardButton", canvas);
		// The wheel's Image and its SteeringScript share one object; the two arrows are separate
		// objects.
		SteeringScript steering = Add<Image>("SteeringWheel", canvas, 150, 150).gameObject.AddComponent<SteeringScript>();
		steering.leftBtn = Add<Image>("LeftArrow", canvas).gameObject;
		steering.rightBtn = Add<Image>("RightArrow", canvas).gameObject;
		steering.timeWheelRotate = 2;
		BlankArt(steering);
		main.speedometer = Add<Image>("Speedometer", canvas);
		main.range = Add<Text>("Range", canvas);
		main.speed = Add<Text>("Speed", canvas);
		main.playerCoinsText = Add<Text>("Coins", canvas);
		main.takePassengerPanel = Panel("TakePassengerPanel", canvas, -605, 0);
		main.takePassengerPanelText = Add<Text>("TakePassengerText", main.takePassengerPanel);
		main.congratsPanel = Panel("CongratsPanel", canvas, 0, 393);
		main.congratsPanelText = Add<Text>("CongratsText", main.congratsPanel);
		main.directionTransform = Obj("DirectionArrow", canvas).transform;

		// Each sound is a single prefab, shared by the CarAudio of all three taxis.
		GameObject crash = Sound("CrashSound"), personHit = Sound("PersonHitSound"), skid = Sound("SkidSound");
		int[] speeds = { 100, 120, 180 };
		// Taxi i gets maxMotorTorque 1500 + 500 * i and maxSpeed speeds[i]: 1500 and 100, 2000 and
		// 120, 2500 and 180.
		for (int i = 0; i < speeds.Length; i++) {
			GameObject taxi = Vehicle("Taxi" + i, "Player", new Vector3(2, 1.5f, 4.4f));
			CarController car = taxi.AddComponent<CarController>();
			car.axleInfos = Axles(taxi, 1.4f);
			car.maxMotorTorque = 1500 + 500 * i;
			car.maxSteeringAngle = 30;
			car.brake = 3000;
			car.maxSpeed = speeds[i];
			car.maxRange = 5;
			CarAudio audio = taxi.AddComponent<CarAudio>();
			audio.carSound = taxi.AddComponent<AudioSource>();
			audio.crashSound = crash;
			audio.personHitSound = personHit;
			audio.skidSound = skid;
			audio.skidMat = new Material { name = "skidMat" };
			// The taxi becomes a prefab only after all its fields are set, because Engine.Clone
			// copies its public fields. As a prefab it leaves the scene and gets no messages.
			main.carsToInstantiate.Add(Engine.Prefab(taxi));
		}

		main.randomPositionCont = Obj("SpawnPoints").transform;
		Obj("Spawn0", main.randomPositionCont, 0, 0, 0);
		Obj("Spawn1", main.randomPositionCont, 4, 0, 0);
		BoxCollider wall = Add<BoxCollider>("Wall", null, 2, 1.5f, -9);
		// With a zero collider center, the wall spans x -4 to 8, y 0 to 3 and z -9.5 to -8.5.
		wall.size = new Vector3(12, 3, 1);
		main.missionCont = Obj("Missions").transform;
		Mission("Mission0", main.missionCont, new Vector3(2, 0, 12), new Vector3(2, 0, 40));
		Mission("Mission1", main.missionCont, new Vector3(-30, 0, 12), new Vector3(-30, 0, 60));

		// Both traffic prefabs go in one list, which all four lanes share as carsToSpawn.
		List<AICarController> traffic = new List<AICarController> { AI("AICar", 4, false), AI("AIBus", 8, true) };
		Transform intersection = Obj("Intersection").transform;
		main.intersections.Add(intersection);
		IntersectionScript lights = intersection.gameObject.AddComponent<IntersectionScript>();
		lights.greenTime = 3;
		lights.yellowTime = 1;
		lights.redTime = 2;
		// Outputs spawn no cars, input A spawns 1 and input B spawns 2. Each input ends 2 short of
		// its output's start on the same x: A runs z 40 to 80 and C starts at 82, while B runs 80
		// to 40 and D starts at 38.
		DrawBezierCurve[] outputs = { Lane("LaneC", intersection, 0, traffic, new Vector3(20, 0, 82), new Vector3(20, 0, 118)), Lane("LaneD", intersection, 0, traffic, new Vector3(24, 0, 38), new Vector3(24, 0, 2)) };
		DrawBezierCurve[] inputs = { Lane("LaneA", intersection, 1, traffic, new Vector3(20, 0, 40), new Vector3(20, 0, 80)), Lane("LaneB", intersection, 2, traffic, new Vector3(24, 0, 80), new Vector3(24, 0, 40)) };
		// Pairing is by index: inputs[i] feeds outputs[i], semaphore i holds inputs[i], and
		// combination i holds only i, so A leads to C and B to D. Both semaphores stand at (22, 0,
		// 60).
		for (int i = 0; i < 2; i++) {
			outputs[i].roadType = DrawBezierCurve.RoadType.output;
			outputs[i].hasGreen = true;
			inputs[i].roadType = DrawBezierCurve.RoadType.input;
			inputs[i].nextBezierCurves.Add(outputs[i]);
			Semaphore semaphore = new Semaphore { semaphore = Obj("Semaphore" + i, null, 22, 0, 60) };
			foreach (string lamp in new[] { "Green", "Yellow", "Red" })
				Obj(lamp + i, semaphore.semaphore.transform);
			semaphore.inputsLine.Add(inputs[i]);
			lights.semaphores.Add(semaphore);
			lights.combinations.Add(new Combination { combination = new List<int> { i } });
		}

		// The Crossing group stays in the scene. The Passenger group is made a prefab, and its
		// PersonController is stored in main.personToInstantiate.
		Walkers("Crossing", new Vector3(10, 0, 20));
		main.personToInstantiate = Walkers("Passenger", Vector3.zero);
		Engine.Prefab(main.personToInstantiate.gameObject);
	}

	static RectTransform Panel (string name, Transform parent, float x, float y) {
		// The RectTransform goes on a bare GameObject rather than through Obj, so only its parent
		// and anchored position are set.
		RectTransform panel = new GameObject(name).AddComponent<RectTransform>();
		panel.parent = parent;
		panel.anchoredPosition = new Vector2(x, y);
		return panel;
	}

	static GameObject Sound (string name) {
		GameObject sound = Obj(name);
		sound.AddComponent<AudioSource>();
		return Engine.Prefab(sound);
	}

	static GameObject Vehicle (string name, string tag, Vector3 size) {
		GameObject car = Obj(name);
		car.tag = tag;
		// Centering the collider at half the height puts the box's bottom at the object's origin:
		// a taxi 1.5 high has its center at y 0.75.
		car.AddComponent<Rigidbody>().mass = 1000;
		BoxCollider box = car.AddComponent<BoxCollider>();
		box.size = size;
		box.center = new Vector3(0, size.y / 2, 0);
		return car;
	}

	/// <summary>A front steering axle and a rear motor and brake axle, each wheel holding its model.</summary>
	static List<AxleInfo> Axles (GameObject car, float z) {
		// Each wheel is a child of the car and its model a child of the wheel, and both are given
		// the same coordinates.
		WheelCollider Wheel (string name, float x, float wz) {
			WheelCollider wheel = Add<WheelCollider>(name, car.transform, x, 0.4f, wz);
			Obj(name + "Model", wheel.transform, x, 0.4f, wz);
			return wheel;
		}
		return new List<AxleInfo> {
			new AxleInfo { leftWheel = Wheel("FrontLeft", -0.8f, z), rightWheel = Wheel("FrontRight", 0.8f, z), steering = true },
			new AxleInfo { leftWheel = Wheel("RearLeft", -0.8f, -z), rightWheel = Wheel("RearRight", 0.8f, -z), motor = true, brake = true }
		};
	}

	static AICarController AI (string name, float length, bool isBus) {
		GameObject car = Vehicle(name, "tagAICar", new Vector3(2, 2, length));
		AICarController ai = car.AddComponent<AICarController>();
		// The axles sit 0.7 in from the ends: z = 4 / 2 - 0.7 = 1.3 for the car and 3.3 for the
		// bus.
		ai.axleInfos = Axles(car, length / 2 - 0.7f);
		ai.maxMotorTorque = 1500;
		ai.maxSteeringAngle = 30;
		ai.brake = 3000;
		ai.maxSpeed = 30;
		ai.maxBreak = 20;
		ai.isBus = isBus;
		// The ray points sit 0.2 beyond the front face, at x ±0.8 and height 0.5: z is 2.2 for the
		// car and 4.2 for the bus.
		ai.rayCast1 = Obj("RayCast1", car.transform, -0.8f, 0.5f, length / 2 + 0.2f).transform;
		ai.rayCast2 = Obj("RayCast2", car.transform, 0.8f, 0.5f, length / 2 + 0.2f).transform;
		// The returned controller belongs to a prefab object outside the scene.
		Engine.Prefab(car);
		return ai;
	}

	/// <summary>A straight lane of three control points, its object at the first.</summary>
	static DrawBezierCurve Lane (string name, Transform parent, int cars, List<AICarController> traffic, Vector3 from, Vector3 to) {
		DrawBezierCurve lane = Add<DrawBezierCurve>(name, parent, from.x, from.y, from.z);
		for (int i = 0; i < 3; i++) {
			// t runs 0, 0.5 and 1, so LaneA's points are at z 40, 60 and 80.
			Vector3 p = Vector3.Lerp(from, to, i / 2f);
			lane.points.Add(Obj(name + "Point" + i, lane.transform, p.x, p.y, p.z).transform);
		}
		lane.nrCarsToSpawn = cars;
		lane.maxLineSpeed = 30;
		lane.carsToSpawn = traffic;
		return lane;
	}

	static void Mission (string name, Transform parent, Vector3 pickup, Vector3 destination) {
		Transform mission = Obj(name, parent).transform;
		Transform start = Obj(name + "Pickup", mission, pickup.x, pickup.y, pickup.z).transform;
		// Both persons are hidden children of the pickup point; the destination carries only a
		// particle system.
		Person(name + "Person0", start);
		Person(name + "Person1", start);
		Add<ParticleSystem>(name + "Particles", Obj(name + "Destination", mission, destination.x, destination.y, destination.z).transform);
	}

	/// <summary>People walk from the start, facing +x, to the end 6 units on.</summary>
	static PersonController Walkers (string name, Vector3 start) {
		GameObject walkers = Obj(name, null, start.x, start.y, start.z);
		Transform from = Obj(name + "Start", walkers.transform, start.x, start.y, start.z, 90).transform;
		Person(name + "Person0", from);
		Person(name + "Person1", from);
		Obj(name + "End", walkers.transform, start.x + 6, start.y, start.z);
		return walkers.AddComponent<PersonController>();
	}

	static void Person (string name, Transform parent) {
		GameObject person = Hidden(Obj(name, parent));
		person.tag = "person";
		person.AddComponent<Animator>().motionParameter = "Speed_f";
	}
}
