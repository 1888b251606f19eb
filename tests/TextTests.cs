/*
 * Checks the text effects by comparing each effect's vertex positions with those of plain text
 * holding the same content. Make builds a text object with its effect components, and Rebuild
 * forces a few mesh rebuilds before reading the vertices back. Curving is checked against circle
 * geometry, and animation is checked at its end rates of 1 and 0.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TextTests
{
    /// <summary>
    /// A text with the given effects, its mesh rebuilt until the effects have synced to its length.
    /// </summary>
    static Text Make(string content, params System.Type[] effects)
    {
        Game.Launch();
        GameObject go = new GameObject("text");
        // The object stays inactive while the effects are added, so every component is in place
        // when it first becomes active.
        go.SetActive(false);
        Text text = go.AddComponent<Text>();
        foreach (System.Type effect in effects)
        {
            go.AddComponent(effect);
        }
        go.SetActive(true);
        text.text = content;
        return text;
    }

    static UIVertex[] Rebuild(Text text)
    {
        // Three dirty-and-frame passes, not one, give the effects frames to settle before the mesh
        // is read.
        for (int n = 0; n < 3; n++)
        {
            text.SetAllDirty();
            Loop.Frame();
        }
        return text.mesh;
    }

    [Fact]
    public void CurveBendsEachVertexOntoItsCircle()
    {
        Text flat = Make("ab");
        UIVertex[] before = Rebuild(flat);
        Text text = Make("ab", typeof(CurveModifier));
        UIVertex[] after = Rebuild(text);
        // Two characters give eight vertices, four per character quad.
        Assert.Equal(8, after.Length);
        for (int i = 0; i < 8; i++)
        {
            Vector3 p = before[i].position, q = after[i].position;
            // A curvature of 1 puts the circle's centre at (0, -1).
            Assert.Equal(1 + p.y, Mathf.Sqrt(q.x * q.x + (q.y + 1) * (q.y + 1)), 3);
            // A vertex at x = 0 sits straight above the centre, at radius 1 + y, so bending must
            // leave it where it was.
            if (p.x == 0)
            {
                Assert.Equal(p, q);
            }
        }

        // A curvature of 0 set at runtime leaves the text straight.
        text = Make("ab", typeof(CurveModifier));
        // The field is non-public, so reflection sets it on the existing component before the
        // rebuild.
        typeof(CurveModifier).GetField("curvature", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(text.GetComponent<CurveModifier>(), 0f);
        Assert.Equal(before.Select(v => v.position), Rebuild(text).Select(v => v.position));
    }

    [Fact]
    public void AnimatorScalesCharactersFromNothingToFull()
    {
        Text text = Make("abc", typeof(TextAnimator), typeof(ScaleModifier));
        TextAnimator animator = text.GetComponent<TextAnimator>();
        Rebuild(text);
        // At rate 1 the animated text must match plain text, position for position.
        animator.SetRate(1);
        UIVertex[] full = Rebuild(text);
        Text flat = Make("abc");
        Assert.Equal(Rebuild(flat).Select(v => v.position), full.Select(v => v.position));

        animator = Make("abc", typeof(TextAnimator), typeof(ScaleModifier)).GetComponent<TextAnimator>();
        Rebuild(animator.GetComponent<Text>());
        animator.SetRate(0);
        UIVertex[] none = Rebuild(animator.GetComponent<Text>());
        // At rate 0 each character collapses: stepping four vertices at a time, all four vertices
        // of a quad must share one x.
        for (int i = 0; i < none.Length; i += 4)
        {
            Assert.Single(none.Skip(i).Take(4).Select(v => v.position.x).Distinct());
        }
    }
}
