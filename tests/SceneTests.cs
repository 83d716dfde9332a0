using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneTests
{
	/// <summary>A menu scene as a designer sets it up: a scene manager and the menu it tracks.</summary>
	static void BuildMenuScene()
	{
		var menu = new GameObject("Menu").AddComponent<at_MenuManager>();
		var manager = new GameObject("SceneManager").AddComponent<at_SceneManager>();
		manager.menu = menu;
	}

	[Fact]
	public void ReturningToTheMenuSceneKeepsOneSceneManagerAndOneMusicObject()
	{
		Host.Reset();
		Host.RegisterScene("Menu", BuildMenuScene);
		Host.RegisterScene("Level", () => new GameObject("Floor"));
		SceneManager.LoadScene("Menu");
		Host.Run(0.2f, 0.1f);
		var first = Object.FindObjectOfType<at_SceneManager>();

		first.SwitchScene("Level");
		Host.Run(0.3f, 0.1f);
		Assert.Equal("Level", SceneManager.GetActiveScene().name);
		first.SwitchScene("Menu");
		Host.Run(0.3f, 0.1f);

		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.Same(first, Assert.Single(Object.FindObjectsOfType(typeof(at_SceneManager))));
		Assert.Single(Object.FindObjectsOfType(typeof(at_MenuManager)));
		Assert.Single(Object.FindObjectsOfType(typeof(at_MusicManager)));
	}
}
