/*
 * Staggers an effect across the characters of a Text. For each glyph quad it averages the four
 * corners into a center, derives a per-character rate from the global rate, and passes every
 * vertex through each TextPropertyAnimator on the object in order. In the editor Update keeps the
 * cache and the animator list current. At runtime SetRate stores a new rate and marks the graphic
 * dirty so the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Text))]
public class TextAnimator : BaseMeshEffect
{
    private Text text;
	[SerializeField] private float offset = 1;
	/// <summary>
	/// Values from 0 to 1 play forward, and values above 1 play in reverse order.
	/// </summary>
	[SerializeField, Range(0,2)] private float rate;

	private TextPropertyAnimator[] propertyAnimators;

	private bool needsClear;
	private float currentOffset;
	private int currentTextLength;
	private float multiplier;

    protected override void Awake()
    {
        base.Awake();
					    
        text = GetComponent<Text>();	
        propertyAnimators = GetComponents<TextPropertyAnimator>();
    }

	void Update()
	{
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
        	if (j >= currentTextLength)
        	{
	            vh.Clear();
	            SyncValues();
	            return;		        		       
        	}
        			                  
        	Vector3 center = Vector3.zero;
            for (int k = 0; k < 4; k++)
            {           
            	UIVertex data = new UIVertex();
	            vh.PopulateUIVertex (ref data, i + k);	                    
	            center += data.position;	            
            }                        
            
            center *= 0.25f;
            
            for (int k = 0; k < 4; k++)
            {           
            	UIVertex data = new UIVertex();
	            vh.PopulateUIVertex (ref data, i + k);	                    
	            // GetRate uses j, so all four corners of a glyph receive the same rate.
	            ModifyVertex(GetRate(rate, j), center, ref data);
	            vh.SetUIVertex(data, i + k);
            }

            j++;	            
        }
    }

    void ModifyVertex(float rate, Vector3 center, ref UIVertex uiVertex)
    {    
    	for (int i = 0; i < propertyAnimators.Length; i++)
    	{
    		propertyAnimators[i].GetPropertyValue(rate, center, ref uiVertex);
    	}
    }

    void SyncValues()
    {
    	if (currentTextLength != text.text.Length)
    		needsClear = true;
        else if (currentOffset == offset)
			return;
        
        currentOffset = offset;
        currentTextLength = text.text.Length;
        // The multiplier makes the last character reach 1 when rate is 1. With 5 characters and
        // offset 0.5, the multiplier is 3, so at rate 1 character 4 gets 1 and character 0 gets 3.
        multiplier = (currentTextLength - 1) * offset + 1f;
    }

    void SyncComponents()
    {
        if (text == null)
        	text = GetComponent<Text>();        
        
        // The list is fetched again on each editor Update, so added or removed animators take
        // effect.
        propertyAnimators = GetComponents<TextPropertyAnimator>();
    }

    float GetRate(float rate, int charPosition)
    {
		//Use to play backward
		if (rate > 1f)
			return (2f - rate) * multiplier - (currentTextLength - 1 - charPosition) * currentOffset;

		return rate * multiplier - charPosition * currentOffset;
    }

    public void SetRate(float rate)
    {
    	this.rate = rate;

    	graphic.SetAllDirty();
    }
}
