// Stand-in for the Futile 2D framework: the Futile behaviour (screen, stages, frame signals, delayed callbacks), its params and exception.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum FResolutionLevelPickMode { Upwards, Downwards, Closest }
public enum FResolutionLevelPickDimension { Longest, Shortest }

public class FutileException : Exception
{
	public FutileException(string message) : base(message) { }
}

public class FResolutionLevel
{
	public float maxLength, displayScale, resourceScale;
	public string resourceSuffix;
}

public class FutileParams
{
	public List<FResolutionLevel> resLevels = new List<FResolutionLevel>();
	public FResolutionLevelPickMode resolutionLevelPickMode = FResolutionLevelPickMode.Upwards;
	public FResolutionLevelPickDimension resolutionLevelPickDimension = FResolutionLevelPickDimension.Longest;
	public bool shouldLerpToNearestResolutionLevel;
	public int targetFrameRate = 60;

	/// <summary>
	/// The four orientation flags are ignored here. Futile stores them and lets the screen rotate
	/// only to the orientations that are supported.
	/// </summary>
	public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown) { }

	public FResolutionLevel AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix)
	{
		FResolutionLevel level = new FResolutionLevel { maxLength = maxLength, displayScale = displayScale, resourceScale = resourceScale, resourceSuffix = resourceSuffix };
		resLevels.Add(level);
		return level;
	}
}

/// <summary>Screen size in points (pixels * displayScaleInverse) and in pixels.</summary>
public class FScreen
{
	public float width, height, halfWidth, halfHeight, pixelWidth, pixelHeight;
}

/// <summary>Global coordinates: origin at the screen centre, y up, in points.</summary>
public class Futile : MonoBehaviour
{
	public static Futile instance;
	public static FScreen screen;
	public static FAtlasManager atlasManager = new FAtlasManager();
	public static FTouchManager touchManager = new FTouchManager();
	public static float displayScale = 1, displayScaleInverse = 1, resourceScale = 1, resourceScaleInverse = 1;
	public static string resourceSuffix = "";
	public static Color white = Color.white;
	internal static readonly List<FStage> stages = new List<FStage>();
	static Action _update, _preUpdate;
	static readonly List<KeyValuePair<Action, float>> _delayed = new List<KeyValuePair<Action, float>>();

	public bool shouldTrackNodesInRXProfiler;
	public Camera camera;

	public event Action SignalUpdate { add { _update += value; } remove { _update -= value; } }
	internal static void Listen(Action handler, bool pre, bool add)
	{
		if (pre) { if (add) _preUpdate += handler; else _preUpdate -= handler; }
		else if (add) _update += handler; else _update -= handler;
	}

	void Awake() { instance = this; }

	/// <summary>
	/// Only the resolution levels, the pick mode and dimension, and the lerp flag of p are used.
	/// Unlike Futile, this stub does not apply targetFrameRate to the application and creates no
	/// default Futile.stage.
	/// </summary>
	public void Init(FutileParams p)
	{
		float length = p.resolutionLevelPickDimension == FResolutionLevelPickDimension.Shortest ? Math.Min(Screen.width, Screen.height) : Math.Max(Screen.width, Screen.height);
		FResolutionLevel level = null;
		foreach (FResolutionLevel l in p.resLevels)
		{
			if (level == null) { level = l; continue; }
			switch (p.resolutionLevelPickMode)
			{
				case FResolutionLevelPickMode.Closest: if (Math.Abs(l.maxLength - length) < Math.Abs(level.maxLength - length)) level = l; break;
				case FResolutionLevelPickMode.Upwards: if (level.maxLength < length ? l.maxLength > level.maxLength : l.maxLength >= length && l.maxLength < level.maxLength) level = l; break;
				default: if (level.maxLength > length ? l.maxLength < level.maxLength : l.maxLength <= length && l.maxLength > level.maxLength) level = l; break;
			}
		}
		if (level == null) level = new FResolutionLevel { maxLength = length, displayScale = 1, resourceScale = 1, resourceSuffix = "" };
		displayScale = level.displayScale * (p.shouldLerpToNearestResolutionLevel ? length / level.maxLength : 1);
		displayScaleInverse = 1 / displayScale;
		resourceScale = level.resourceScale;
		resourceScaleInverse = 1 / resourceScale;
		resourceSuffix = level.resourceSuffix;
		screen = new FScreen { pixelWidth = Screen.width, pixelHeight = Screen.height, width = Screen.width * displayScaleInverse, height = Screen.height * displayScaleInverse };
		screen.halfWidth = screen.width / 2;
		screen.halfHeight = screen.height / 2;
		GameObject cameraObject = new GameObject("FCamera");
		camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = screen.halfHeight;
		camera.clearFlags = CameraClearFlags.SolidColor;
		Camera.main = camera;
	}

	public static void AddStage(FStage stage)
	{
		stages.Remove(stage);
		stages.Add(stage);
		stage.HandleAddedToStage();
	}

	public void StartDelayedCallback(Action func, float delayTime) { _delayed.Add(new KeyValuePair<Action, float>(func, delayTime)); }

	void Update()
	{
		if (screen != null) touchManager.Update();
		_preUpdate?.Invoke();
		_update?.Invoke();
		float dt = Time.deltaTime;
		for (int i = 0; i < _delayed.Count; i++)
		{
			KeyValuePair<Action, float> d = _delayed[i];
			if (d.Value - dt > 0) { _delayed[i] = new KeyValuePair<Action, float>(d.Key, d.Value - dt); continue; }
			_delayed.RemoveAt(i--);
			d.Key();
		}
		Go.Update(dt);
		foreach (FStage stage in stages.ToArray()) stage.Redraw();
	}
}
