using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EventTests
{
	[Fact]
	public void AnEventStepSwitchesItsObjectsOnAndOff()
	{
		Host.Reset();
		GameObject door = null, lamp = null;
		Host.RegisterScene("Hall", () =>
		{
			door = new GameObject("Door");
			lamp = new GameObject("Lamp");
			lamp.SetActive(false);
			var events = new GameObject("Events").AddComponent<at_EventManager>();
			events.eventSteps.Add(new at_EventManager.Step { objectsToActivate = new List<GameObject> { lamp }, objectsToDeactivate = new List<GameObject> { door } });
			var series = new GameObject("Series").AddComponent<at_EventSeries>();
			series.eventManager = events.gameObject;
			series.eventSequence = new[] { new at_EventSeries.eStep { eventStep = 0, eventDelay = 0.5f } };
		});
		SceneManager.LoadScene("Hall");

		Host.Run(0.4f, 0.1f);
		Assert.True(door.activeSelf);
		Assert.False(lamp.activeSelf);

		Host.Run(0.3f, 0.1f);
		Assert.False(door.activeSelf);
		Assert.True(lamp.activeSelf);
	}
}
