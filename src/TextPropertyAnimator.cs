/*
 * Base for per-vertex effects: TextAnimator calls GetPropertyValue for every vertex with the
 * character's rate and glyph center, and implementations change the vertex in place.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextAnimator))]
public abstract class TextPropertyAnimator : MonoBehaviour
{
	public abstract void GetPropertyValue (float rate, Vector3 center, ref UIVertex uiVertex);
}
