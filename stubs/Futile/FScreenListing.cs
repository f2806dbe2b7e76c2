// Stand-in for the Futile 2D framework's renderer: lists what a player would see instead of drawing it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FScreenListing
{
	/// <summary>One line per stage, then per visible node on it in draw order (depth-first): kind, [button], "text" or
	/// element name, global centre (x, y) and size WxH in points (the coordinates touches use). Plain containers get no
	/// line, a button's own sprite is its [button] line; nodes that are hidden, fully transparent (alpha up the tree) or off the screen are left out; a wipe sprite gives its shown part.</summary>
	public static List<string> Describe()
	{
		List<string> lines = new List<string>();
		foreach (FStage stage in Futile.stages)
		{
			if (!stage.isVisible || stage.alpha <= 0) continue;
			lines.Add("stage " + stage.name);
			foreach (FNode child in Children(stage)) Walk(child, lines, stage.alpha);
		}
		return lines;
	}

	/// <summary>Listing point to Unity pixel coordinates (origin bottom-left), e.g. for an engine touch.</summary>
	public static Vector2 PointToPixel(float x, float y)
	{
		return new Vector2(x * Futile.displayScale + Futile.screen.pixelWidth / 2, y * Futile.displayScale + Futile.screen.pixelHeight / 2);
	}

	static IEnumerable<FNode> Children(FContainer c)
	{
		FNode[] nodes = new FNode[c.GetChildCount()];
		for (int i = 0; i < nodes.Length; i++) nodes[i] = c.GetChildAt(i);
		return nodes;
	}

	static void Walk(FNode node, List<string> lines, float parentAlpha)
	{
		float alpha = parentAlpha * node.alpha;
		if (!node.isVisible || alpha <= 0) return;
		string what = null;
		Rect local = new Rect(0, 0, 0, 0);
		if (node is FButton button) { what = "[button] " + button.sprite.element.name; local = button.hitRect; }
		else if (node is FLabel label) { what = Quote(label.text); local = label.textRect; }
		else if (node is FSprite sprite)
		{
			what = sprite.element.name; local = sprite.textureRect;
			if (sprite is FWipeSprite w) local = new Rect(local.x, local.yMax - local.height * w.wipeTopAmount, local.width * w.wipeLeftAmount, local.height * w.wipeTopAmount);
		}
		else if (node is FFacetNode) what = "";
		else if (node is FGameObjectNode g && g.gameObject != null)
		{
			TextMesh mesh = g.gameObject.GetComponent<TextMesh>();
			Renderer renderer = g.gameObject.GetComponent<Renderer>();
			what = mesh != null ? Quote(mesh.text) : g.gameObject.name;
			if (renderer != null) { Bounds b = renderer.bounds; Add(lines, node, what, b.center.x, b.center.y, b.size.x, b.size.y); what = null; }
		}
		if (what != null)
		{
			FMatrix m = node.ComputeConcatenatedMatrix();
			Vector2 centre = m.Transform(local.center);
			Add(lines, node, what, centre.x, centre.y, local.width * Mathf.Sqrt(m.a * m.a + m.b * m.b), local.height * Mathf.Sqrt(m.c * m.c + m.d * m.d));
		}
		if (node is FContainer container)
			foreach (FNode child in Children(container))
				if (!(node is FButton b && child == b.sprite)) Walk(child, lines, alpha);
	}

	static string Quote(string text) { return "\"" + (text ?? "").Replace("\n", "\\n") + "\""; }

	static void Add(List<string> lines, FNode node, string what, float x, float y, float w, float h)
	{
		if (Math.Abs(x) - w / 2 >= Futile.screen.halfWidth || Math.Abs(y) - h / 2 >= Futile.screen.halfHeight) return;
		lines.Add(node.GetType().Name + (what.Length > 0 ? " " + what : "") + " (" + Math.Round(x) + ", " + Math.Round(y) + ") " + Math.Round(w) + "x" + Math.Round(h));
	}
}
