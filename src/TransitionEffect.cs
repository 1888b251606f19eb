/*
 * Applies a full-screen shader driven by "_Rate". The component only runs while the rate is
 * strictly between 0 and 1, so at either end frames pass through untouched.
 */
using UnityEngine;

public class TransitionEffect : MonoBehaviour
{
	[SerializeField] private Shader shader;

	private Material material;
	private float rate;

	private void Awake ()
	{
		enabled = false;
		material = new Material (shader);
	}

	public void SetRate (float rate)
	{
		this.rate = rate;
		enabled = rate > 0 && rate < 1;
	}

	private void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		if (material == null)
		{
			Graphics.Blit(source, destination);
			enabled = false;
			return;
		}
		
		material.SetFloat("_Rate", rate);
		Graphics.Blit(source, destination, material);
	}
}
