/*
 * Drives the scene's environment colors and the win confetti. Awake records the starting fog,
 * water and camera background colors, so UAResetSkyColor can restore them after UASetSkyColor
 * pushes one color into the skybox tint, fog, water and camera background.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class EnvironmentHandler : Singleton<EnvironmentHandler>
{
  private MeshRenderer meshRenderer;
  private Color baseFogColor;
  private Color baseWaterColor;
  private Color baseCameraColor;

  [SerializeField] private LPWAsset.LowPolyWaterScript water;
  
  /// <summary>
  /// Tracks whether "_ColorizeActivated" is set to 1, so that integer is only written when the
  /// state changes.
  /// </summary>
  private bool skyHasColor = false;
  
  [SerializeField] private ParticleSystem confetti;


  protected override void Awake ()
  {
    base.Awake();

    meshRenderer = GetComponent<MeshRenderer>();
    meshRenderer.material.color = Utility.HexToColor("353535");
    baseFogColor = RenderSettings.fogColor;
    // The base colors must be captured before any UA call changes them, or a reset would restore
    // the changed values.
    baseWaterColor = water.material.color;
    baseCameraColor = Camera.main.backgroundColor;
  }

  protected override void OnLevelEnded (bool won)
  {
    if (won)
    {
      confetti.Play();
    }
  }

  /* Unity Editor tools */

  /* Tower wall */
  
  public void UASetTowerBaseColor (Color color)
  {
    meshRenderer.material.color = color;
  }
  
  /* Sky and fog */
  
  public void UASetSkyColor (Color color)
  {
    if (!skyHasColor)
    {
      RenderSettings.skybox.SetInt ("_ColorizeActivated", 1);
      skyHasColor = true;
    }
    RenderSettings.skybox.SetColor("_Colorize", color);
    RenderSettings.fogColor = color;
    water.material.color = color;
    Camera.main.backgroundColor = color;
  }

  public void UAResetSkyColor ()
  {
    if (skyHasColor)
    {
      RenderSettings.skybox.SetInt("_ColorizeActivated", 0);
      skyHasColor = false;
    }
    RenderSettings.fogColor = baseFogColor;
    water.material.color = baseWaterColor;
    Camera.main.backgroundColor = baseCameraColor;
  }

  public void UASetSkyAndWaterActive (bool active)
  {
    if (active)
    {
      water.gameObject.SetActive(true);
      Camera.main.clearFlags = CameraClearFlags.Skybox;
    }
    else
    {
      water.gameObject.SetActive(false);
      // With the skybox off, the camera shows its background color, which UASetSkyColor also sets.
      Camera.main.clearFlags = CameraClearFlags.SolidColor;
    }
  }
  
}
