// Stand-in for the text ornaments (BetterOutline, SoftShadow, InnerOutline): they keep their settings and print each one set; rendering is not rebuilt, so the mesh is left as it is.
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class TextOrnament : BaseMeshEffect
{
    protected void Print(FormattableString setting)
    {
        Console.WriteLine("[text effects] " + GetType().Name + " " + FormattableString.Invariant(setting));
    }

    public override void ModifyMesh(VertexHelper vh) { }
}

public abstract class ShadowOrnament : TextOrnament
{
    [SerializeField] Vector2 m_EffectDistance;

    public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; Print($"distance ({value.x}, {value.y})"); } }
}

public class BetterOutline : ShadowOrnament { }

public class SoftShadow : ShadowOrnament { }

public class InnerOutline : TextOrnament
{
    [SerializeField] float m_OutlineThickness;

    public float outlineThickness { get { return m_OutlineThickness; } set { m_OutlineThickness = value; Print($"thickness {value}"); } }
}
