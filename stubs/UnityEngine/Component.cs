// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (Unity is not here): a part attached to a
// GameObject. MonoBehaviour is the base of the game's scripts; the Engine calls their Awake/Start/Update/LateUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public string tag { get => go.tag; set => go.tag = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		// Engine bookkeeping: creation number, execution order, message delegates, life-cycle flags.
		internal int seq, order;
		internal Action awakeMsg, startMsg, updateMsg, lateUpdateMsg;
		internal bool awoken, started;

		// Runs the IEnumerator method of that name (private too): up to its first yield now, then a step each frame
		// after Update. A yielded AsyncOperation is waited on until it is done; anything else waits one frame.
		public void StartCoroutine(string methodName) => Engine.StartCoroutine(this, methodName);
	}
}
