/*
 * Rewrites the glyph vertices of a Text each time its mesh is rebuilt, working on four vertices
 * per character. The cached radius and text length are refreshed by SyncValues, which runs from
 * the editor-only Update and also when the mesh holds more quads than the cached length. A change
 * in length sets needsClear, so the next rebuild empties the mesh instead of bending stale
 * geometry.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Bends each character quad onto a circle of radius 1/curvature. A curvature of 0 gives an
/// infinite radius, which leaves the text straight.
/// </summary>
public class CurveModifier : BaseMeshEffect
{
    [SerializeField] private float curvature = 1;

    private Text text;    
    private bool needsClear;
    private float currentRadius;
    private int currentTextLength;
    private float multiplier;

    protected override void Awake()
    {
        base.Awake();
					    
        text = GetComponent<Text>();	        
    }

	void Update()
	{
		// In play mode this method does nothing, so values are resynced only through the path in
		// ModifyMesh.
		if (Application.isPlaying) return;

		SyncComponents();
		SyncValues();
	}

    public override void ModifyMesh (VertexHelper vh)
    {
        int count = vh.currentVertCount;
        if (!IsActive() || count == 0 || needsClear)
        {
	        needsClear = false;
	        vh.Clear();		       
            return;
        }
        
        int j = 0;        
        for (int i = 0; i < count; i += 4)
        {
        	// More quads than cached characters means the cache is out of date, so the mesh is
        	// emptied and the values are resynced.
        	if (j >= currentTextLength)
        	{
	            vh.Clear();
	            SyncValues();
	            return;		        		       
        	}
        			                  			
            for (int k = 0; k < 4; k++)
            {           
            	UIVertex data = new UIVertex();
	            vh.PopulateUIVertex (ref data, i + k);	                    
	            // With an infinite radius the vertex is neither moved nor written back.
	            if (float.IsInfinity(currentRadius)) continue;
	            	            
	            // x is treated as arc length along a circle whose center lies radius units below
	            // the origin. With r=2, the point (π, 0) gives angle π/2 and maps to (2, -2), a
	            // quarter turn round. Points at x=0 keep their position.
	            float dy = currentRadius + data.position.y;	            	            
            	float angle = data.position.x / currentRadius;

	            data.position.x = Mathf.Sin(angle) * dy;
	            data.position.y = -currentRadius + dy * Mathf.Cos(angle);
	            
	           	vh.SetUIVertex(data, i + k);
            }
            
            j++;	            
        }
    }

    private void SyncValues()
    {
        float newRadius = curvature == 0 ? Mathf.Infinity : 1f / curvature;
		// A change in length sets needsClear and still falls through to refresh both cached
		// values.
		if (currentTextLength != text.text.Length) needsClear = true;
        else if (currentRadius == newRadius) return;
        
        currentRadius = newRadius;
        currentTextLength = text.text.Length;
    }

    private void SyncComponents()
    {
        if (text == null) text = GetComponent<Text>();
    }
}
