// Stand-in for GoKit tweens: Go.to eases named float properties or fields of a target over time (advanced by Futile each frame).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum EaseType { Linear, SineOut, CubicOut, BackIn, BackOut, BackInOut }

public class TweenConfig
{
	internal readonly List<KeyValuePair<string, float>> props = new List<KeyValuePair<string, float>>();
	internal readonly List<bool> relative = new List<bool>();
	internal float delay;
	internal EaseType easeType = EaseType.Linear;
	internal bool removeNode;

	public TweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		props.Add(new KeyValuePair<string, float>(propertyName, endValue));
		relative.Add(isRelative);
		return this;
	}

	public TweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public TweenConfig setEaseType(EaseType type) { easeType = type; return this; }
	/// <summary>At the end the target node is removed from its container.</summary>
	public TweenConfig removeWhenComplete() { removeNode = true; return this; }
}

public class GoTween
{
	readonly object target;
	readonly float duration;
	readonly TweenConfig _config;
	float _elapsed;
	float[] _start, _end;

	internal GoTween(object target, float duration, TweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		_config = config;
	}

	static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f, s2 = s * 1.525f;
		switch (type)
		{
			case EaseType.SineOut: return Mathf.Sin(t * Mathf.PI / 2);
			case EaseType.CubicOut: t -= 1; return t * t * t + 1;
			case EaseType.BackIn: return t * t * ((s + 1) * t - s);
			case EaseType.BackOut: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			case EaseType.BackInOut:
				t *= 2;
				if (t < 1) return 0.5f * t * t * ((s2 + 1) * t - s2);
				t -= 2;
				return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
			default: return t;
		}
	}

	/// <summary>The most derived public float property or field of that name.</summary>
	static MemberInfo Member(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (p != null) return p;
			FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		throw new ArgumentException("Go.to: " + type.Name + " has no property " + name);
	}

	float Get(string name) { MemberInfo m = Member(target.GetType(), name); return Convert.ToSingle(m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target)); }
	void Set(string name, float value) { MemberInfo m = Member(target.GetType(), name); if (m is PropertyInfo p) p.SetValue(target, value); else ((FieldInfo)m).SetValue(target, value); }

	/// <summary>Advances by dt; the start values are read when the delay is over. True when done.</summary>
	internal bool Advance(float dt)
	{
		_elapsed += dt;
		if (_elapsed < _config.delay) return false;
		int n = _config.props.Count;
		if (_start == null)
		{
			_start = new float[n];
			_end = new float[n];
			for (int i = 0; i < n; i++)
			{
				_start[i] = Get(_config.props[i].Key);
				_end[i] = _config.relative[i] ? _start[i] + _config.props[i].Value : _config.props[i].Value;
			}
		}
		float t = duration <= 0 ? 1 : Math.Min(1, (_elapsed - _config.delay) / duration), e = t >= 1 ? 1 : Ease(_config.easeType, t);
		for (int i = 0; i < n; i++) Set(_config.props[i].Key, _start[i] + (_end[i] - _start[i]) * e);
		if (t < 1) return false;
		if (_config.removeNode && target is FNode node) node.RemoveFromContainer();
		return true;
	}
}

public static class Go
{
	static readonly List<GoTween> _tweens = new List<GoTween>();

	/// <summary>
	/// The config has no completion or update handlers, and the returned tween offers no play,
	/// pause, restart or destroy. It is only advanced each frame until done, unlike GoKit's tweens.
	/// </summary>
	public static GoTween to(object target, float duration, TweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		_tweens.Add(tween);
		return tween;
	}

	internal static void Update(float dt)
	{
		foreach (GoTween tween in _tweens.ToArray())
		{
			bool done = true;
			try { done = tween.Advance(dt); }
			finally { if (done) _tweens.Remove(tween); }
		}
	}
}
