/*
 * Checks that IsSameOrSubclassOf holds for a type against itself and against its base, but not the
 * reverse.
 */
using DG.Tweening;
using Xunit;

public class DOTweenTests {
	class Car { }
	class Taxi : Car { }

	// Job 22.
	[Fact]
	public void IsSameOrSubclassOfTakesTheTypeItselfAndItsSubclasses () {
		Assert.True(typeof(Car).IsSameOrSubclassOf(typeof(Car)));
		Assert.True(typeof(Taxi).IsSameOrSubclassOf(typeof(Car)));
		Assert.False(typeof(Car).IsSameOrSubclassOf(typeof(Taxi)));
	}
}
