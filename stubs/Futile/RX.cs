// Stand-in for the Futile 2D framework's helpers: RXColor, RXMath, RXUtils, RXScroller, colour/rect extensions and the MiniJSON extension.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class RXColor
{
	/// <summary>0xRRGGBB to an opaque colour.</summary>
	public static Color GetColorFromHex(uint hex) { return new Color((hex >> 16 & 0xff) / 255f, (hex >> 8 & 0xff) / 255f, (hex & 0xff) / 255f); }

	/// <summary>Hue, saturation and lightness all 0..1.</summary>
	public static Color ColorFromHSL(float hue, float saturation, float lightness)
	{
		float q = lightness < 0.5f ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation, p = 2 * lightness - q;
		return new Color(Channel(p, q, hue + 1f / 3), Channel(p, q, hue), Channel(p, q, hue - 1f / 3));
	}

	static float Channel(float p, float q, float t)
	{
		t = RXMath.Mod(t, 1);
		if (t < 1f / 6) return p + (q - p) * 6 * t;
		if (t < 0.5f) return q;
		if (t < 2f / 3) return p + (q - p) * (2f / 3 - t) * 6;
		return p;
	}
}

public static class RXMath
{
	/// <summary>Remainder that is never negative for a positive divisor: Mod(-0.25, 1) is 0.75.</summary>
	public static float Mod(float dividend, float divisor) { return (dividend % divisor + divisor) % divisor; }
}

public static class RXUtils
{
	/// <summary>The direction of the vector as a clockwise angle from +x (y up), for rotating nodes.</summary>
	public static float GetRadians(Vector2 vector) { return Mathf.Atan2(-vector.y, vector.x); }
	public static float GetAngle(Vector2 vector) { return GetRadians(vector) * Mathf.Rad2Deg; }
}

public static class RXExtensions
{
	/// <summary>target = this colour with its alpha multiplied by alpha.</summary>
	public static void ApplyMultipliedAlpha(this Color color, ref Color target, float alpha)
	{
		target.r = color.r; target.g = color.g; target.b = color.b; target.a = color.a * alpha;
	}

	public static Rect CloneWithExpansion(this Rect rect, float expansion)
	{
		return new Rect(rect.x - expansion, rect.y - expansion, rect.width + expansion * 2, rect.height + expansion * 2);
	}
}

/// <summary>A position dragged by a touch coordinate (moving the touch up/right lowers it), which keeps its speed
/// after the drag, slows down and eases back inside [boundsMin, boundsMax].</summary>
public class RXScroller
{
	float _pos, _speed, _dragBase, _dragStartPos;
	bool _isDragging;
	public float boundsMin, boundsMax;

	public RXScroller(float pos, float boundsMin, float boundsMax)
	{
		_pos = pos;
		this.boundsMin = boundsMin;
		this.boundsMax = boundsMax;
	}

	public bool isDragging { get { return _isDragging; } }
	public float GetPos() { return _pos; }
	public void SetPos(float pos) { _pos = pos; _speed = 0; }

	public void BeginDrag(float touchPos)
	{
		_isDragging = true;
		_dragBase = touchPos;
		_dragStartPos = _pos;
		_speed = 0;
	}

	public void UpdateDrag(float touchPos)
	{
		float target = _dragStartPos - (touchPos - _dragBase);
		if (target < boundsMin) target = boundsMin - (boundsMin - target) * 0.5f;
		else if (target > boundsMax) target = boundsMax + (target - boundsMax) * 0.5f;
		_speed = target - _pos;
		_pos = target;
	}

	public void EndDrag(float touchPos)
	{
		if (!_isDragging) return;
		UpdateDrag(touchPos);
		_isDragging = false;
	}

	/// <summary>One frame of coasting; true while it moves.</summary>
	public bool Update()
	{
		if (_isDragging) return false;
		float before = _pos;
		_pos += _speed;
		_speed = Math.Abs(_speed) < 0.01f ? 0 : _speed * 0.9f;
		if (_pos < boundsMin) { _speed = 0; _pos += (boundsMin - _pos) * 0.25f; if (boundsMin - _pos < 0.1f) _pos = boundsMin; }
		else if (_pos > boundsMax) { _speed = 0; _pos += (boundsMax - _pos) * 0.25f; if (_pos - boundsMax < 0.1f) _pos = boundsMax; }
		return _pos != before;
	}
}

public static class MiniJsonExtensions
{
	/// <summary>Parses a JSON object into Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool and null.</summary>
	public static Dictionary<string, object> dictionaryFromJson(this string json)
	{
		using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			return Plain(JToken.ReadFrom(reader)) as Dictionary<string, object>;
	}

	static object Plain(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = Plain(p.Value);
				return dict;
			case JTokenType.Array:
				List<object> list = new List<object>();
				foreach (JToken item in (JArray)token) list.Add(Plain(item));
				return list;
			case JTokenType.Integer: return token.Value<long>();
			case JTokenType.Float: return token.Value<double>();
			case JTokenType.Boolean: return token.Value<bool>();
			case JTokenType.Null: return null;
			default: return token.ToString();
		}
	}
}
