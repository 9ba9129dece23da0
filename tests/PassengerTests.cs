/*
 * Plays the game scene to test taxi missions: a ride is offered when the taxi stops near a pickup,
 * the passenger is carried to a destination and the fare is paid. Pedestrians and mission people
 * are also tested, including how they react to the taxi. The scripted drives are "|"-separated
 * command strings, split before they run, that accelerate, brake and coast for fixed frame counts.
 * Coins start at 50 because each test begins with wiped prefs.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class PassengerTests {
	/// <summary>
	/// pickUp stops the taxi beside the first mission's pickup, and deliver is the longer drive on
	/// to the destination.
	/// </summary>
	const string pickUp = "axis Vertical 1|frames 80|axis Vertical -1|frames 60|axis Vertical 0|frames 5";
	const string deliver = "axis Vertical 1|frames 200|axis Vertical -1|frames 100|axis Vertical 0|frames 20";

	/// <summary>
	/// Takes the first number after "got " in the congratulations text. int.Parse throws if nothing
	/// matches.
	/// </summary>
	static int Fare () { return int.Parse(Regex.Match(Run.Text("CongratsText"), @"got (\d+)").Groups[1].Value); }
	/// <summary>
	/// Single fails unless exactly one of the two people is active.
	/// </summary>
	static GameObject MissionPerson => new[] { "Mission0Person0", "Mission0Person1" }.Select(Run.Find).Single(g => g.activeSelf);

	// Job 13.
	[Fact]
	public void ATakenPassengerIsDeliveredAndPaidTheFare () {
		Run.Game();
		Run.Commands(pickUp.Split('|'));
		Assert.Contains("Distance: 28 meters", Run.Text("TakePassengerText"));
		// -405 is where the shown offer panel rests. The withdrawal tests expect -605.
		Assert.Equal(-405, Run.Get<RectTransform>("TakePassengerPanel").anchoredPosition.x);
		Run.Commands("call Camera OnGoButton", "frames 1");
		Assert.All(new[] { "Mission0Person0", "Mission0Person1" }, p => Assert.False(Run.Find(p).activeSelf));
		Assert.True(Run.Find("DirectionArrow").activeSelf);
		Assert.True(Run.Get<ParticleSystem>("Mission0Particles").isPlaying);
		Run.Commands(deliver.Split('|'));
		Assert.Equal(252, Run.Get<RectTransform>("CongratsPanel").anchoredPosition.y);
		Assert.False(Run.Find("DirectionArrow").activeSelf);
		Assert.False(Run.Get<ParticleSystem>("Mission0Particles").isPlaying);
		Assert.True(Run.Find("Passenger(Clone)").transform.position == Run.Find("Mission0Destination").transform.position);
		int fare = Fare();
		// The wait grows with the fare, so the coin counter can reach its total before it is read.
		Run.Commands("call Camera Watch_Ad false", "frames " + (3 * fare + 5));
		Assert.Equal(50 + fare, PlayerPrefs.GetInt("Coins"));
		Assert.Equal((50 + fare).ToString(), Run.Text("Coins"));
	}

	[Fact]
	public void WatchingAnAdPaysDoubleWhenOneIsReadyElseTheFare () {
		Run.Game();
		Run.Commands((pickUp + "|call Camera OnGoButton|" + deliver).Split('|'));
		int fare = Fare();
		// With an ad ready the payout is twice the fare, and without one it is the fare. For a
		// fare of 7 the coins go 50, 64, 71.
		Advertisement.SetReady(true);
		Run.Commands("call Camera Watch_Ad true");
		Assert.Equal(50 + 2 * fare, PlayerPrefs.GetInt("Coins"));
		Advertisement.SetReady(false);
		Run.Commands("call Camera Watch_Ad true");
		Assert.Equal(50 + 3 * fare, PlayerPrefs.GetInt("Coins"));
	}

	[Fact]
	public void AGameStartedWithNoSavedCoinsPaysOnTopOfTheShownFifty () {
		// Launching Game directly skips the menu, so no Coins key exists, yet the shown total
		// still builds on 50.
		Run.Launch("Game");
		Run.Commands((pickUp + "|call Camera OnGoButton|" + deliver).Split('|'));
		int fare = Fare();
		Run.Commands("call Camera Watch_Ad false", "frames " + (3 * fare + 5));
		Assert.Equal((50 + fare).ToString(), Run.Text("Coins"));
	}

	[Fact]
	public void APickupKeepsOfferingRidesWithItsPeople () {
		Run.Game();
		for (int ride = 0; ride < 3; ride++) {
			// Each round puts the taxi at the pickup and accepts the ride. The taxi is then moved
			// 30 units off, which must hide the arrow again.
			Run.Taxi.transform.position = new Vector3(2, 0, 5);
			Run.Commands("frames 50", "call Camera OnGoButton", "frames 1");
			Assert.True(Run.Find("DirectionArrow").activeSelf);
			Run.Taxi.transform.position = new Vector3(2, 0, 35);
			Run.Commands("frames 2");
			Assert.False(Run.Find("DirectionArrow").activeSelf);
		}
	}

	[Fact]
	public void TheOfferIsWithdrawnWhenTheCarDrivesOff () {
		Run.Game();
		Run.Commands(pickUp.Split('|'));
		// After 250 more frames of driving the offer panel is back at -605, and Go starts nothing.
		Run.Commands("axis Vertical 1", "frames 250");
		Assert.Equal(-605, Run.Get<RectTransform>("TakePassengerPanel").anchoredPosition.x);
		Run.Commands("call Camera OnGoButton", "frames 1");
		Assert.False(Run.Find("DirectionArrow").activeSelf);
	}

	[Fact]
	public void AMissionCostIsRolledOnceFromItsDistance () {
		Run.Game();
		Mission mission = new Mission(Run.Find("Mission0").transform);
		int cost = mission.cost;
		// Twenty more reads must all return the first value, so the cost is rolled once.
		Assert.InRange(cost, 6, 8);
		Assert.All(Enumerable.Range(0, 20), i => Assert.Equal(cost, mission.cost));
	}

	// Job 17.
	[Fact]
	public void APedestrianCrossesTurnsWalksBackAndGoesWhenFar () {
		Run.Game();
		Run.Commands("frames 30");
		Transform walker = new[] { "CrossingPerson0", "CrossingPerson1" }.Select(Run.Find).Single(g => g.activeSelf).transform;
		Assert.True(Run.Until(() => Vector3.Distance(walker.position, Run.Find("CrossingEnd").transform.position) < 1, 1000));
		Run.Commands("frames 110");
		// Precision 1 compares the yaw to one decimal place.
		Assert.Equal(270, walker.eulerAngles.y, 1);
		float turnedAt = walker.position.x;
		Run.Commands("frames 50");
		Assert.True(walker.position.x < turnedAt);
		Run.Taxi.transform.position = new Vector3(0, 0, -300);
		Run.Commands("frames 2");
		Assert.False(walker.gameObject.activeSelf);
	}

	[Fact]
	public void AMissionPersonFacesTheTaxiAndFallsWhenHitWithdrawingTheOffer () {
		Run.Game();
		Run.Commands("frames 30");
		Transform person = MissionPerson.transform, taxi = Run.Taxi.transform;
		Vector3 toTaxi = taxi.position - person.position;
		Assert.InRange(Vector3.Angle(person.forward, new Vector3(toTaxi.x, 0, toTaxi.z)), 0, 1);
		// The taxi is placed 5 units behind the person on z and drives into them.
		taxi.position = person.position - new Vector3(0, 0, 5);
		Run.Commands("axis Vertical 1", "frames 80");
		Assert.True(person.GetComponent<PersonCollider>().wasHit);
		Assert.Contains(person.GetComponent<Animator>().state, new[] { "Idle", "Death_01" });
		Assert.False(person.GetComponent<Rigidbody>().isKinematic);
		Run.Commands("axis Vertical 0", "call Camera OnGoButton", "frames 50");
		Assert.Equal(-605, Run.Get<RectTransform>("TakePassengerPanel").anchoredPosition.x);
		Assert.False(Run.Find("DirectionArrow").activeSelf);
		Run.Taxi.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// Moves the taxi out of range and back, at most 40 times, until the person is active
		// again. After that the offer returns to -405.
		int tries = 0;
		do {
			Run.Taxi.transform.position = new Vector3(0, 0, -300);
			Run.Commands("frames 2");
			Run.Taxi.transform.position = new Vector3(2, 0, 5);
			Run.Commands("frames 2");
		} while (!person.gameObject.activeSelf && ++tries < 40);
		Run.Commands("frames 50");
		Assert.Equal(-405, Run.Get<RectTransform>("TakePassengerPanel").anchoredPosition.x);
	}
}
