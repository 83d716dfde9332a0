// Stand-in for the engine: Component, Behaviour and MonoBehaviour, the parts that scripts are
// made of, with their enabled state and coroutines.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		/// <summary>The engine's own work when the object enters the active hierarchy.</summary>
		internal virtual void OnEngineEnable() { }
		/// <summary>The engine's own work when the object leaves the active hierarchy.</summary>
		internal virtual void OnEngineDisable() { }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set { World.SetEnabled(this, value); }
		}

		public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool enableDelivered;
	}

	public class YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
