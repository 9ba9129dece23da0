/*
 * Plays the game scene to check traffic: Bezier lanes built from control points, AI cars that
 * spawn on a lane, follow it and move to the next one, two alternating traffic lights, and
 * everything far from the taxi switching off. Lane state is read from the DrawBezierCurve
 * component on LaneA, LaneB and LaneC.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrafficTests {
	static DrawBezierCurve Lane (string name) { return Run.Get<DrawBezierCurve>(name); }
	/// <summary>
	/// The lit lamp is the one whose object is inactive. Single fails unless exactly one of the
	/// three is inactive.
	/// </summary>
	static string Lit (int semaphore) { return new[] { "Green", "Yellow", "Red" }.Single(lamp => !Run.Find(lamp + semaphore).activeSelf); }

	// Job 14.
	[Fact]
	public void FarLanesPeopleAndCarsSwitchOffAndNearOnesBackOn () {
		Run.Game();
		Run.Commands("frames 100");
		Assert.NotEmpty(Lane("LaneA").currentCars);
		Vector3 home = Run.Taxi.transform.position;
		// With the taxi 300 units away, the lane, its cars and the pickup's people must switch off
		// within two frames. Bringing the taxi home restores them.
		Run.Taxi.transform.position = new Vector3(0, 0, -300);
		Run.Commands("frames 2");
		Assert.False(Run.Find("LaneA").activeSelf);
		Assert.True(Lane("LaneA").isSetOff);
		Assert.Equal(0, Run.Main.nrOfCarsInstantiated);
		Assert.DoesNotContain(Engine.sceneObjects, g => g.tag == "tagAICar");
		Assert.DoesNotContain(Run.Find("Mission0Pickup").GetComponentsInChildren<Animator>(), a => a.gameObject.activeSelf);
		Run.Taxi.transform.position = home;
		Run.Commands("frames 2");
		Assert.True(Run.Find("LaneA").activeSelf);
		Assert.NotEmpty(Run.Find("Mission0Pickup").GetComponentsInChildren<Animator>());
	}

	// Job 15.
	[Fact]
	public void AICarsSpawnFollowTheirLaneAtItsSpeedAndLeaveByTheNextLane () {
		Run.Game();
		DrawBezierCurve laneA = Lane("LaneA");
		Assert.True(Run.Until(() => laneA.currentCars.Count > 0, 100));
		Assert.Equal(11, laneA.bezierCurvePoints.Count);
		AICarController car = laneA.currentCars[0];
		Run.Commands("frames 50");
		float laneSpeed = car.isBus ? 20 : laneA.maxLineSpeed;
		// Multiplying by 3.6 turns m/s into km/h. The result must be within 4 of the lane limit,
		// or of 20 for a bus.
		Assert.InRange(car.GetComponent<Rigidbody>().velocity.magnitude * 3.6f, laneSpeed - 4, laneSpeed + 4);
		Assert.Equal(20, car.transform.position.x, 2);
		Assert.True(Run.Until(() => car.currentLine == Lane("LaneC"), 1000));
		// A destroyed car compares equal to null, so this waits for the car to be destroyed after
		// it reaches LaneC.
		Assert.True(Run.Until(() => car == null, 1000));
		Assert.DoesNotContain(car, Lane("LaneC").currentCars);
	}

	[Fact]
	public void AnAICarWaitsAtTheLaneEndUntilGreen () {
		Run.Game();
		DrawBezierCurve laneA = Lane("LaneA");
		AICarController car = null;
		// Looks for a car within 3 units of the lane's last curve point while LaneA is not green.
		Assert.True(Run.Until(() => !laneA.hasGreen && (car = laneA.currentCars.FirstOrDefault(c => Vector3.Distance(c.transform.position, laneA.bezierCurvePoints.Last()) < 3)) != null, 2000));
		Run.Commands("frames 40");
		Assert.False(laneA.hasGreen);
		Assert.Same(laneA, car.currentLine);
		Assert.Equal(0, car.GetComponent<Rigidbody>().velocity.magnitude);
		Assert.True(Run.Until(() => laneA.hasGreen, 500));
		Run.Commands("frames 2");
		Assert.Same(Lane("LaneC"), car.currentLine);
	}

	[Fact]
	public void AnAICarStopsBehindTheTaxi () {
		Run.Game();
		Assert.True(Run.Until(() => Lane("LaneA").currentCars.Count > 0, 100));
		AICarController car = Lane("LaneA").currentCars[0];
		Run.Commands("frames 10");
		// With the taxi 8 units ahead, the car must stop and keep more than 4.4 units between
		// them.
		Run.Taxi.transform.position = car.transform.position + new Vector3(0, 0, 8);
		Run.Commands("frames 40");
		Assert.False(car.go);
		Assert.Equal(0, car.GetComponent<Rigidbody>().velocity.magnitude);
		Assert.True(Vector3.Distance(car.transform.position, Run.Taxi.transform.position) > 4.4f);
	}

	[Fact]
	public void OneCarSpawnsInsideTheLaneAndTwoInItsFirstAndSecondParts () {
		Run.Game();
		DrawBezierCurve laneA = Lane("LaneA"), laneB = Lane("LaneB");
		Assert.True(Run.Until(() => laneA.currentCars.Count > 0 && laneB.currentCars.Count > 0, 100));
		// IndexOf matches exact positions, so each car must stand exactly on a curve point.
		// LaneA's single car is on points 2 to 5. LaneB's first car is on 0 to 2 and a second, if
		// any, on 3 to 5. Two cars appear only when neither is a bus.
		Assert.Contains(laneA.bezierCurvePoints.IndexOf(laneA.currentCars.Single().transform.position), new[] { 2, 3, 4, 5 });
		Assert.Contains(laneB.bezierCurvePoints.IndexOf(laneB.currentCars[0].transform.position), new[] { 0, 1, 2 });
		if (laneB.currentCars.Count == 2)
			Assert.Contains(laneB.bezierCurvePoints.IndexOf(laneB.currentCars[1].transform.position), new[] { 3, 4, 5 });
		Assert.True(laneB.currentCars.Count == 1 || laneB.currentCars.All(c => !c.isBus));
	}

	[Fact]
	public void TheLaneCurveIsTheBezierCurveOfItsControlPoints () {
		Run.Game();
		DrawBezierCurve lane = Lane("LaneA");
		lane.points[0].position = new Vector3(0, 0, 0);
		lane.points[1].position = new Vector3(10, 5, 10);
		lane.points[2].position = new Vector3(20, 0, 0);
		Run.Commands("frames 1");
		// Point 5 is the curve at t = 0.5: x = 0.25·0 + 0.5·10 + 0.25·20 = 10 and z = 0.5·10 = 5.
		// Point 10 is the last control point.
		Assert.True(lane.bezierCurvePoints[5] == new Vector3(10, 0.6f, 5));
		Assert.True(lane.bezierCurvePoints[10] == new Vector3(20, 0, 0));
	}

	// Job 16.
	[Fact]
	public void EachCombinationGoesGreenYellowRedInTurnWithAnAllRedPauseAfterTheLast () {
		Run.Game();
		// The frame counts add up. At 1 LaneA is green, by 160 yellow, by 210 LaneB is green, by
		// 360 yellow, at 410 and 490 both are red, and by 510 LaneA is green again.
		foreach (var (frames, first, second) in new[] { (1, "Green", "Red"), (159, "Yellow", "Red"), (50, "Red", "Green"), (150, "Red", "Yellow"), (50, "Red", "Red"), (80, "Red", "Red"), (20, "Green", "Red") }) {
			Run.Commands("frames " + frames);
			Assert.Equal((first, second), (Lit(0), Lit(1)));
			Assert.Equal(first == "Green", Lane("LaneA").hasGreen);
			Assert.Equal(second == "Green", Lane("LaneB").hasGreen);
		}
	}

	// Job 21.
	[Fact]
	public void AddAndRemovePointFromTheInspectorMenuEditTheLaneAndItsCurveFollows () {
		Run.Game();
		DrawBezierCurve lane = Lane("LaneA");
		Run.Commands("call LaneA Add_Point");
		Assert.Equal(4, lane.points.Count);
		// The new point is named after its index. Removing it moves the curve's end back to the
		// third point, (20, 0, 80).
		Assert.Equal("3", lane.points[3].name);
		lane.points[3].position = new Vector3(30, 0, 90);
		Run.Commands("frames 1");
		Assert.True(lane.bezierCurvePoints.Last() == new Vector3(30, 0, 90));
		Run.Commands("call LaneA Remove_Point", "frames 1");
		Assert.Equal(3, lane.points.Count);
		Assert.Equal(3, lane.transform.childCount);
		Assert.True(lane.bezierCurvePoints.Last() == new Vector3(20, 0, 80));
		Run.Commands("call LaneA Remove_All_Bezier_Points");
		Assert.Empty(lane.bezierCurvePoints);
	}
}
