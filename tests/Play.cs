using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Starts a fresh world with one scene, built by the designer's function, loaded.</summary>
static class Play
{
	public static void Scene(Action build)
	{
		Host.Reset();
		Host.RegisterScene("Test", build);
		SceneManager.LoadScene("Test");
	}

	public static GameObject Inactive(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>A trigger volume: an object with a capsule collider set as trigger.</summary>
	public static GameObject Volume(string name)
	{
		var volume = new GameObject(name);
		volume.AddComponent<CapsuleCollider>().isTrigger = true;
		return volume;
	}

	/// <summary>An object with an audio source holding a clip of the given seconds.</summary>
	public static GameObject Sound(string name, float seconds)
	{
		var sound = new GameObject(name);
		sound.AddComponent<AudioSource>().clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
		return sound;
	}
}
