/*
 * Static helpers for font glyph checks, debug dumps of Futile display trees and
 * thousands-separated number text.
 */
using UnityEngine;

public class NMUtils
{
	public NMUtils()
	{
	}
	
	/// <summary>
	/// Returns true as soon as any single character has a glyph in the font; a null font or an
	/// empty string gives false.
	/// </summary>
	public static bool HasPrintableCharacters(FFont font, string text)
	{
		if (font == null)
		{
			return false;
		}

		// Loop all chars to check if they're legal characters avalible within the font.
		char[] chars = text.ToCharArray();
		foreach (char aChar in chars)
		{
			if (font.GetElementForChar(aChar) != null)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static void LogNode(FNode node, int depth = 1)
	{
		// Exact type checks, so subclasses of FSprite or FLabel take the generic branch.
		if (node.GetType() == typeof(FSprite))
		{
			FSprite sprite = (node as FSprite);
			Debug.Log(string.Empty + StringExtensions.Repeat('-', depth) + sprite + ", (" + sprite.x + ", " + sprite.y + "), " + sprite.element.name);
		}
		else if (node.GetType() == typeof(FLabel))
		{
			FLabel label = (node as FLabel);
			Debug.Log(string.Empty + StringExtensions.Repeat('-', depth) + label + ", (" + label.x + ", " + label.y + "), " + label.text);
		}
		else
		{
			Debug.Log(string.Empty + StringExtensions.Repeat('-', depth) + node);
		}
	}
	
	public static void LogContainer(FContainer container, int depth = 1)
	{
		LogNode(container, depth); 

		// Depth-first: each child is logged one dash deeper than its parent, and containers
		// recurse.
		for (int i = 0; i < container.GetChildCount(); i++)
		{
			FNode child = container.GetChildAt(i);
			
			if (child is FContainer)
			{
				LogContainer(child as FContainer, depth + 1);
			}
			else
			{
				LogNode(child, depth + 1);
			}
		}
	}

	/// <summary>
	/// Uses the current culture's separator, e.g. 1234567 becomes 1,234,567 in an English culture,
	/// and 0 stays 0.
	/// </summary>
	public static string GetFormattedValue(int distance)
	{
		// Add thousand separator
		return distance.ToString("#,##0");
	}
}
