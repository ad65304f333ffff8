// Stand-in for the Spline Trail Renderer package (SplineTrailRenderer, CatmullRomSpline; the game's
// own Knot.cs holds Knot), written from the game's calls in MapLineGenerator.cs and Knot.cs. The
// Catmull-Rom spline and its arc length are computed for real; the trail mesh is not drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Catmull-Rom spline through its knots. Segment s runs from knots[s + 1] to knots[s + 2]
/// (knots[s] and knots[s + 3] shape it); it is sampled at 11 sub-knots kept in knots[s + 1].
/// </summary>
public class CatmullRomSpline
{
	private const int SUB_KNOTS = 11;

	/// <summary>A sample point of a segment, with its arc length from the start of the spline.</summary>
	public class SubKnot
	{
		public Vector3 position;
		public float distanceFromStart;
	}

	public List<Knot> knots = new List<Knot>();

	public int NbSegments
	{
		get { return Math.Max(0, knots.Count - 3); }
	}

	public void Parametrize()
	{
		Parametrize(0, NbSegments);
	}

	/// <summary>Samples the segments from iFrom up to (not including) iTo and measures their length.</summary>
	public void Parametrize(int iFrom, int iTo)
	{
		for (int s = iFrom; s < iTo; ++s)
		{
			Vector3 p0 = knots[s].position, p1 = knots[s + 1].position, p2 = knots[s + 2].position, p3 = knots[s + 3].position;
			SubKnot[] vSub = knots[s + 1].subKnots;
			float fDistance = (s == 0) ? 0.0f : knots[s].subKnots[SUB_KNOTS - 1].distanceFromStart;
			knots[s + 1].distanceFromStart = fDistance;

			for (int j = 0; j < SUB_KNOTS; ++j)
			{
				float t = j / (float)(SUB_KNOTS - 1);
				Vector3 vPoint = 0.5f * (2.0f * p1 + (p2 - p0) * t + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * (t * t) + (3.0f * p1 - p0 - 3.0f * p2 + p3) * (t * t * t));
				if (j > 0)
				{
					fDistance += Vector3.Distance(vSub[j - 1].position, vPoint);
				}
				vSub[j] = new SubKnot { position = vPoint, distanceFromStart = fDistance };
			}
		}
	}

	/// <summary>Arc length of the parametrized segments.</summary>
	public float Length()
	{
		int iSegments = NbSegments;
		return (iSegments == 0) ? 0.0f : knots[iSegments].subKnots[SUB_KNOTS - 1].distanceFromStart;
	}

	/// <summary>The point at that arc length along the spline, held at the ends.</summary>
	public Vector3 FindPositionFromDistance(float fDistance)
	{
		int iSegments = NbSegments;
		for (int s = 0; s < iSegments; ++s)
		{
			SubKnot[] vSub = knots[s + 1].subKnots;
			if (fDistance > vSub[SUB_KNOTS - 1].distanceFromStart && s < iSegments - 1)
			{
				continue;
			}
			for (int j = 1; j < SUB_KNOTS; ++j)
			{
				if (fDistance <= vSub[j].distanceFromStart || j == SUB_KNOTS - 1)
				{
					SubKnot pA = vSub[j - 1], pB = vSub[j];
					float fSpan = pB.distanceFromStart - pA.distanceFromStart;
					float f = (fSpan > 0.0f) ? Mathf.Clamp01((fDistance - pA.distanceFromStart) / fSpan) : 0.0f;
					return pA.position + (pB.position - pA.position) * f;
				}
			}
		}
		return (knots.Count > 0) ? knots[0].position : Vector3.zero;
	}
}

/// <summary>
/// A trail along a Catmull-Rom spline. Here it keeps the spline and colour; no mesh is built.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class SplineTrailRenderer : MonoBehaviour
{
	public Color vertexColor = Color.white;

	private CatmullRomSpline m_pSpline = new CatmullRomSpline();

	public CatmullRomSpline spline
	{
		get { return m_pSpline; }
	}

	/// <summary>Removes every knot of the trail.</summary>
	public void Clear()
	{
		m_pSpline.knots.Clear();
	}

	/// <summary>Makes the trail run through the given points.</summary>
	public void SetPoints(Vector3[] vPoints)
	{
		m_pSpline.knots.Clear();
		foreach (Vector3 vPoint in vPoints)
		{
			m_pSpline.knots.Add(new Knot(vPoint));
		}
		m_pSpline.Parametrize();
	}
}
