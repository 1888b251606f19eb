/*
 * Scales each glyph about its center on the chosen axis or axes, using an overshooting curve of
 * the character rate that TextAnimator passes in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleModifier : TextPropertyAnimator
{
	public enum Axis { X, Y, XY }
	  
	[SerializeField] private Axis axis;

	static float MagicalSinus(float x)
	{
		if (x <= 0f) return 0f;
		if (x >= 1f) return 1f;
		// Unlike the curve in Animatronic, this one has no -0.1 term. So x=0.5 gives 1 -
		// sin(5)*0.2 ≈ 1.19.
		return 1f - Mathf.Sin(x * 10f) * (0.1f / x);
	}

	public override void GetPropertyValue (float rate, Vector3 center, ref UIVertex uiVertex)
	{					
		float scale = MagicalSinus(rate);
			
		// XY passes both tests, so both coordinates are scaled.
		if (axis != Axis.X) uiVertex.position.y = (uiVertex.position.y - center.y) * scale + center.y;
		if (axis != Axis.Y) uiVertex.position.x = (uiVertex.position.x - center.x) * scale + center.x;
	}
}
