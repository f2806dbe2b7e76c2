// Stand-in for the Unity engine: Object, GameObject, Component, Transform, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, this Object does not overload ==, so a destroyed object still differs from
	/// null; the destroyed flag takes that role.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool destroyed;
		public static void Destroy(Object obj)
		{
			if (obj == null || obj.destroyed) return;
			// Destruction happens at once here. Unity removes the object only after the current
			// frame's updates.
			if (obj is GameObject go) { foreach (Component c in go.components.ToArray()) Destroy(c); go.destroyed = true; return; }
			obj.destroyed = true;
			if (obj is Component comp && comp.gameObject != null) comp.gameObject.components.Remove(comp);
			if (obj is MonoBehaviour mb) EngineLoop.Remove(mb);
		}
		/// <summary>
		/// The delay t is ignored; Unity destroys after t seconds.
		/// </summary>
		public static void Destroy(Object obj, float t) { Destroy(obj); }
		/// <summary>
		/// Does nothing; in Unity the object survives loading a new scene.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;
		public int layer;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { this.name = name; transform = new Transform(); transform.gameObject = this; transform.name = name; components.Add(transform); }
		public GameObject gameObject { get { return this; } }
		public void SetActive(bool value) { activeSelf = value; }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			c.Added();
			if (c is MonoBehaviour mb) EngineLoop.Add(mb);
			return c;
		}
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		internal virtual void Added() { }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
	}

	/// <summary>Local position, scale and rotation; world values combine the parents' offsets and scales (rotation of parents ignored).</summary>
	public class Transform : Component
	{
		public Vector3 localPosition, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		Transform _parent;
		readonly List<Transform> children = new List<Transform>();
		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		/// <summary>
		/// worldPositionStays is ignored and the local values are kept. In Unity, true recomputes
		/// them so the world position stays.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays) { if (_parent != null) _parent.children.Remove(this); _parent = p; if (p != null) p.children.Add(this); }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public Vector3 lossyScale { get { Vector3 s = _parent == null ? Vector3.one : _parent.lossyScale; return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z); } }
		public Vector3 position
		{
			get { if (_parent == null) return localPosition; Vector3 s = _parent.lossyScale, p = _parent.position; return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z); }
			set { if (_parent == null) { localPosition = value; return; } Vector3 s = _parent.lossyScale, p = _parent.position; localPosition = new Vector3((value.x - p.x) / s.x, (value.y - p.y) / s.y, (value.z - p.z) / s.z); }
		}
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		Vector3 euler;
		/// <summary>
		/// The getter gives the last value set here, even after localRotation changes directly.
		/// Unity derives it from localRotation.
		/// </summary>
		public Vector3 localEulerAngles { get { return euler; } set { euler = value; localRotation = Quaternion.Euler(value.x, value.y, value.z); } }
		public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

	/// <summary>A running coroutine; the engine loop resumes it once per frame when what it waits for is over.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object waitFor;
		float resumeAt;
		int lastFrame;
		internal bool done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; Step(); }
		internal void Step()
		{
			lastFrame = EngineLoop.frameCount;
			try { done = !routine.MoveNext(); } catch (Exception ex) { done = true; EngineLoop.Report(ex); }
			if (done) return;
			waitFor = routine.Current;
			if (waitFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
			else if (waitFor is IEnumerator e) waitFor = owner.StartCoroutine(e);
		}
		internal void Resume()
		{
			if (done || lastFrame == EngineLoop.frameCount) return;
			bool ready = waitFor is WWW www ? www.isDone : waitFor is Coroutine c ? c.done : waitFor is WaitForSeconds ? Time.time >= resumeAt : true;
			if (ready) Step();
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		public static void print(object message) { Debug.Log(message); }
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			if (!c.done) coroutines.Add(c);
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)EngineLoop.FindMethod(GetType(), methodName, 0).Invoke(this, null)); }
		public void StopAllCoroutines() { coroutines.Clear(); }
		public void StopCoroutine(Coroutine c) { coroutines.Remove(c); }
	}
}
