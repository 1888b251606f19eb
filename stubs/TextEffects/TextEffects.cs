// Stand-in for the text ornament effects (BetterOutline, SoftShadow, InnerOutline): they keep their settings and leave the mesh as it is, prints one line per setting change.
using System;
using System.Globalization;

public class BetterOutline : UnityEngine.UI.BaseMeshEffect
{
    [UnityEngine.SerializeField]
    private UnityEngine.Vector2 m_EffectDistance;

    public UnityEngine.Vector2 effectDistance
    {
        get
        {
            return m_EffectDistance;
        }
        set
        {
            m_EffectDistance = value;
            Console.WriteLine($"[text effects] BetterOutline distance ({value.x.ToString(CultureInfo.InvariantCulture)}, {value.y.ToString(CultureInfo.InvariantCulture)})");
        }
    }

    public override void ModifyMesh(UnityEngine.UI.VertexHelper vh)
    {
        // Rendering is not rebuilt: the mesh is left as it is.
    }
}

public class SoftShadow : UnityEngine.UI.BaseMeshEffect
{
    [UnityEngine.SerializeField]
    private UnityEngine.Vector2 m_EffectDistance;

    public UnityEngine.Vector2 effectDistance
    {
        get
        {
            return m_EffectDistance;
        }
        set
        {
            m_EffectDistance = value;
            Console.WriteLine($"[text effects] SoftShadow distance ({value.x.ToString(CultureInfo.InvariantCulture)}, {value.y.ToString(CultureInfo.InvariantCulture)})");
        }
    }

    public override void ModifyMesh(UnityEngine.UI.VertexHelper vh)
    {
        // Rendering is not rebuilt: the mesh is left as it is.
    }
}

public class InnerOutline : UnityEngine.UI.BaseMeshEffect
{
    [UnityEngine.SerializeField]
    private float m_OutlineThickness;

    public float outlineThickness
    {
        get
        {
            return m_OutlineThickness;
        }
        set
        {
            m_OutlineThickness = value;
            Console.WriteLine($"[text effects] InnerOutline thickness {value.ToString(CultureInfo.InvariantCulture)}");
        }
    }

    public override void ModifyMesh(UnityEngine.UI.VertexHelper vh)
    {
        // Rendering is not rebuilt: the mesh is left as it is.
    }
}
