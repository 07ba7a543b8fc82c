// Stand-in for NGUI's NGUIMath: the bounds of a hierarchy's widgets relative to a transform, keeping a rectangle inside an area, and the spring step.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false); }
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) { return CalculateRelativeWidgetBounds(trans, trans, considerInactive); }
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }

	/// <summary>The box around the corners of every widget under content (disabled ones only when asked), in relativeTo's space; empty at the origin when there are none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 v = relativeTo.InverseTransformPoint(c);
				if (!any) { min = max = v; any = true; }
				else { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			}
		}
		if (!any) return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}

	/// <summary>The move that brings the rectangle minRect..maxRect inside minArea..maxArea. On an axis where the rectangle is larger than the area it moves only until it covers the area.</summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		return new Vector2(ConstrainAxis(minRect.x, maxRect.x, minArea.x, maxArea.x), ConstrainAxis(minRect.y, maxRect.y, minArea.y, maxArea.y));
	}

	static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (max - min > areaMax - areaMin)
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
			return 0f;
		}
		if (min < areaMin) return areaMin - min;
		if (max > areaMax) return areaMax - max;
		return 0f;
	}

	/// <summary>The share of the remaining distance a spring of that strength covers in deltaTime seconds.</summary>
	public static float SpringFactor(float strength, float deltaTime)
	{
		return 1f - Mathf.Exp(-strength * Mathf.Min(deltaTime, 1f));
	}
}
