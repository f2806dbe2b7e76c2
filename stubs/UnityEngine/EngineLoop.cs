// Stand-in for the Unity engine: the frame driver (player loop), Time, Screen and Input.
/*
 * EngineLoop is what the host calls; Unity itself would do this work.
 *   EngineLoop.Configure(int width, int height, float dpi)  screen size in pixels and dpi (default 750 x 1334, 326)
 *   EngineLoop.Frame()                                       one frame of 1/60 s * Time.timeScale of game time:
 *       input for this frame is taken, Start for components not started yet, Update for enabled components
 *       (in order of creation), coroutines resumed, OnGUI for the components that have it.
 *   EngineLoop.TouchDown(float x, float y) / TouchMove(float x, float y) / TouchUp()
 *       one finger (fingerId 0) in Unity pixels (origin bottom-left): phase Began on the next frame, then
 *       Moved/Stationary while held, Ended for one frame after up; mouse button 0 and mousePosition mirror it.
 *   EngineLoop.KeyDown(KeyCode k) / KeyUp(KeyCode k)         GetKeyDown/GetKey/GetKeyUp on the next frame
 *   EngineLoop.PressGuiButton(string label)                  GUILayout.Button(label) is true once on the next OnGUI pass
 *   EngineLoop.ApplicationPause(bool paused)                 OnApplicationFocus(!paused) and OnApplicationPause(paused) to all
 *   EngineLoop.QuitRequested                                 set by Application.Quit; the host then ends its loop
 *   EngineLoop.frameCount                                    frames run so far
 * Answers of the native activity stand-in (rewarded video watched) arrive at the start of the next frame.
 * Lifecycle methods are found by name (public or private, as Unity does). An exception in one of them or in a
 * coroutine is logged (source "exception") and the frame goes on, as in Unity; the coroutine ends.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static bool QuitRequested;
		public static int frameCount;
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Action> later = new List<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void Configure(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }

		public static void Frame()
		{
			frameCount++;
			Time.Advance();
			Input.NextFrame();
			Action[] due = later.ToArray(); later.Clear();
			foreach (Action a in due) try { a(); } catch (Exception e) { Report(e is TargetInvocationException t ? t.InnerException : e); }
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour b in all)
				if (!b.destroyed && !b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in all)
				if (!b.destroyed && b.started && b.isActiveAndEnabled) Call(b, "Update");
			foreach (MonoBehaviour b in behaviours.ToArray())
				foreach (Coroutine c in b.coroutines.ToArray())
				{
					if (b.destroyed || !b.gameObject.activeInHierarchy) break;
					c.Resume();
					if (c.done) b.coroutines.Remove(c);
				}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.started && b.isActiveAndEnabled) Call(b, "OnGUI");
			GUILayout.pressed = null;
		}

		public static void TouchDown(float x, float y) { Input.Down(x, y); }
		public static void TouchMove(float x, float y) { Input.Move(x, y); }
		public static void TouchUp() { Input.Up(); }
		public static void KeyDown(KeyCode key) { Input.pendingDown.Add(key); }
		public static void KeyUp(KeyCode key) { Input.pendingUp.Add(key); }
		public static void PressGuiButton(string label) { GUILayout.pressed = label; }
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) if (!paused) Call(b, "OnApplicationPause", false);
			foreach (MonoBehaviour b in behaviours.ToArray()) Call(b, "OnApplicationFocus", !paused);
			foreach (MonoBehaviour b in behaviours.ToArray()) if (paused) Call(b, "OnApplicationPause", true);
		}

		/// <summary>Runs the action at the start of the next frame (answers of the native side).</summary>
		internal static void Later(Action action) { later.Add(action); }
		internal static void Add(MonoBehaviour b) { behaviours.Add(b); Call(b, "Awake"); }
		internal static void Remove(MonoBehaviour b) { behaviours.Remove(b); b.coroutines.Clear(); Call(b, "OnDestroy"); }

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == argCount) { m = mi; break; }
			return methods[(type, name)] = m;
		}

		static void Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null) return;
			try { m.Invoke(b, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report(Exception e) { HostLog.Write("exception", e.ToString()); }
	}

	public static class Time
	{
		public static float fixedDeltaTime = 1f / 60f, timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get { return fixedDeltaTime; } }
		public static float time { get; private set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledTime { get { return realtimeSinceStartup; } }
		public static int frameCount { get { return EngineLoop.frameCount; } }
		internal static void Advance() { deltaTime = fixedDeltaTime * timeScale; time += deltaTime; realtimeSinceStartup += fixedDeltaTime; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 750;
		public static int height { get; internal set; } = 1334;
		public static float dpi { get; internal set; } = 326f;
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static bool touching, beginPending, upPending;
		static Vector2 pos, lastPos;
		static Touch[] current = new Touch[0];
		public static bool multiTouchEnabled = true;

		internal static void Down(float x, float y) { pos = lastPos = new Vector2(x, y); beginPending = true; upPending = false; }
		internal static void Move(float x, float y) { pos = new Vector2(x, y); }
		internal static void Up() { upPending = true; }
		internal static void NextFrame()
		{
			down.Clear(); up.Clear();
			foreach (KeyCode k in pendingDown) { down.Add(k); held.Add(k); }
			foreach (KeyCode k in pendingUp) if (!down.Contains(k)) { up.Add(k); held.Remove(k); }
			pendingDown.Clear(); pendingUp.ExceptWith(up);
			TouchPhase phase;
			if (beginPending) { beginPending = false; touching = true; phase = TouchPhase.Began; }
			else if (touching && upPending) { upPending = false; touching = false; phase = TouchPhase.Ended; }
			else if (touching) phase = pos == lastPos ? TouchPhase.Stationary : TouchPhase.Moved;
			else { upPending = false; current = new Touch[0]; return; }
			current = new[] { new Touch { fingerId = 0, position = pos, deltaPosition = pos - lastPos, deltaTime = Time.deltaTime, tapCount = 1, phase = phase } };
			lastPos = pos;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static Vector3 mousePosition { get { return pos; } }
		static TouchPhase? Phase(int button) { return button == 0 && current.Length > 0 ? current[0].phase : (TouchPhase?)null; }
		public static bool GetMouseButton(int button) { TouchPhase? p = Phase(button); return p != null && p != TouchPhase.Ended; }
		public static bool GetMouseButtonDown(int button) { return Phase(button) == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return Phase(button) == TouchPhase.Ended; }
	}
}
