// Stand-in for the community BezierPath script: thins a drawn line and smooths it with cubic Bézier segments.
using System.Collections.Generic;
using UnityEngine;

public class BezierPath
{
	// Largest distance the curve may stray from a straight piece before the piece is split.
	const float Tolerance = 0.5f;
	const int MaxDepth = 6;

	List<Vector3> points = new List<Vector3>();
	// Four control points per segment: start, handle, handle, end.
	List<Vector3> controls = new List<Vector3>();

	/// <summary>
	/// Keeps the first and last source points and every point farther than maxSqrDistance (squared) from the
	/// last kept one; a point closer than minSqrDistance to its predecessor is noise and skipped. Segments
	/// between kept points get handles of length scale times the neighbours' tangent.
	/// </summary>
	public void SamplePoints(List<Vector3> sourcePoints, float minSqrDistance, float maxSqrDistance, float scale)
	{
		points.Clear();
		controls.Clear();
		if (sourcePoints == null || sourcePoints.Count == 0)
			return;
		points.Add(sourcePoints[0]);
		for (int i = 1; i < sourcePoints.Count; i++)
		{
			Vector3 p = sourcePoints[i];
			if ((p - sourcePoints[i - 1]).sqrMagnitude < minSqrDistance)
				continue;
			if ((p - points[points.Count - 1]).sqrMagnitude > maxSqrDistance)
				points.Add(p);
		}
		Vector3 last = sourcePoints[sourcePoints.Count - 1];
		if ((last - points[points.Count - 1]).sqrMagnitude > 0f)
			points.Add(last);
		for (int i = 0; i + 1 < points.Count; i++)
		{
			controls.Add(points[i]);
			controls.Add(points[i] + Tangent(i) * scale);
			controls.Add(points[i + 1] - Tangent(i + 1) * scale);
			controls.Add(points[i + 1]);
		}
	}

	Vector3 Tangent(int i)
	{
		if (i == 0)
			return points[1] - points[0];
		if (i == points.Count - 1)
			return points[i] - points[i - 1];
		return (points[i + 1] - points[i - 1]) * 0.5f;
	}

	/// <summary>The smoothed line: every segment split until each straight piece stays within the tolerance.</summary>
	public List<Vector3> GetDrawingPoints2()
	{
		List<Vector3> result = new List<Vector3>();
		if (points.Count == 0)
			return result;
		result.Add(points[0]);
		for (int s = 0; s * 4 < controls.Count; s++)
			Subdivide(s * 4, 0f, 1f, 0, result);
		return result;
	}

	// Adds the curve points of (t0, t1] of one segment: split once, then while the mid point lies off the chord.
	void Subdivide(int c, float t0, float t1, int depth, List<Vector3> result)
	{
		Vector3 a = Evaluate(c, t0), b = Evaluate(c, t1);
		float tm = (t0 + t1) * 0.5f;
		Vector3 mid = Evaluate(c, tm);
		if (depth == 0 || (depth < MaxDepth && (mid - (a + b) * 0.5f).sqrMagnitude > Tolerance * Tolerance))
		{
			Subdivide(c, t0, tm, depth + 1, result);
			Subdivide(c, tm, t1, depth + 1, result);
		}
		else
		{
			result.Add(b);
		}
	}

	Vector3 Evaluate(int c, float t)
	{
		float u = 1f - t;
		return controls[c] * (u * u * u) + controls[c + 1] * (3f * u * u * t) + controls[c + 2] * (3f * u * t * t) + controls[c + 3] * (t * t * t);
	}
}
