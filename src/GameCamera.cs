/*
 * Positions the camera, shakes it, and fades a mask sprite for level transitions. The position is
 * set back by CAMERA_OFFSET and up by a third of it plus CAMERA_HEIGHT, and a win scales that pose
 * out through the dezoom value. InitiateTransition fades the mask in and shows an interstitial at
 * full cover, then ResumeTransition signals Controller and fades the mask back out.
 */
using UnityEngine;

public sealed class GameCamera : Singleton<GameCamera>
{
  private float CAMERA_OFFSET;
  private float CAMERA_HEIGHT;
  
  private Camera thisCamera;

  private Animatronic.Value dezoom;


  
  private Animatronic.Value transition;

  [SerializeField] private SpriteRenderer mask;
  /// <summary>
  /// This is false only between InitiateTransition and the moment the mask is opaque, and it picks
  /// whether the alpha follows the value or its complement.
  /// </summary>
  private bool refreshed = true;
  

  protected override void Awake ()
  {
    base.Awake();

    CAMERA_OFFSET = 3;
    CAMERA_HEIGHT = 0;

    thisCamera = GetComponent<Camera>();

    dezoom = new Animatronic.Value(4f, Animatronic.Value.LerpType.Spring, OnDezoom);

    transition = new Animatronic.Value(2, Animatronic.Value.LerpType.EaseInOut, OnTransitionChanged);
    transition.PlayForward(false);
  }

  protected override void OnRefresh (Level level)
  {
    dezoom.Stop();
    transform.localPosition = new Vector3(0, CAMERA_OFFSET * 0.333f + CAMERA_HEIGHT, -CAMERA_OFFSET);
  }

  private float amplitude;
  private float fadeSpeed;

  private float frequencyX;
  private float frequencyY;

  public static void Shake (float amplitude, float frequency, float fadeSpeed)
  {
    i.ShakeCamera(amplitude, frequency, fadeSpeed);
  }

  private void ShakeCamera (float amplitude, float frequency, float fadeSpeed)
  {
    this.amplitude = amplitude;
    this.fadeSpeed = fadeSpeed;
    
    // The different multipliers keep the x and y oscillations out of step, so the offset traces a
    // loop rather than a diagonal line.
    frequencyX = 1.52664f * frequency;
    frequencyY = 1.79246f * frequency;
  }
  
  private void OnPreCull ()
  {
    if (amplitude < 0.001f)
    {
      return;
    }
    
    // The decay is linear: amplitude 0.05 with fadeSpeed 0.1 reaches the cutoff after about half a
    // second, and then the viewport rect is reset.
    amplitude -= Time.deltaTime * fadeSpeed;
    if (amplitude < 0.001f)
    {
      amplitude = 0;
      thisCamera.rect = new Rect(0, 0, 1, 1);
    }
    else
    {
      thisCamera.rect = new Rect 
      (
        amplitude * Mathf.Cos(Time.time * frequencyX),
        amplitude * Mathf.Sin(Time.time * frequencyY),
        1, 1
      );
    }
  }

  private void OnDezoom (float value)
  {
    // Height and distance both scale by 1 + 2 * value, so with offset 3 and height 0, value 1
    // moves the camera from (0, 0.999, -3) to (0, 2.997, -9).
    transform.localPosition = new Vector3(0, (CAMERA_OFFSET * 0.333f + CAMERA_HEIGHT) * (1 + 2 * value), -CAMERA_OFFSET * (1 + 2 * value));
  }

  protected override void OnLevelEnded (bool won)
  {
    if (won)
    {
      dezoom.PlayForward(false);
    }
  }
  
  public static void InitiateTransition ()
  {
    i.refreshed = false;
    
    i.transition.PlayForward(false);
  }

  private void OnTransitionChanged (float value)
  {
    if (refreshed)
    {
      mask.color = new Color(1, 1, 1, 1 - value);
    }
    else
    {
      mask.color = new Color(1, 1, 1, value);
      if (value == 1)
      {
        // This is reset before the ad, so the pass started in ResumeTransition fades the mask out.
        refreshed = true;
        Singleton<Ads>.i.ShowInterstitial(ResumeTransition);
      }
    }
  }

  private void ResumeTransition ()
  {
    Controller.RefreshReady();
    transition.PlayForward(false);
  }
  
  /* Unity Editor tools */
  
  /* Offset */
  
  public void UASetOffset (float offset)
  {
    CAMERA_OFFSET = offset;
    transform.localPosition = new Vector3(0, CAMERA_OFFSET * 0.333f + CAMERA_HEIGHT, -CAMERA_OFFSET);
  }
  
  /* Height */
  
  public void UASetHeight (float height)
  {
    CAMERA_HEIGHT = height;
    transform.localPosition = new Vector3(0, CAMERA_OFFSET * 0.333f + CAMERA_HEIGHT, -CAMERA_OFFSET);
  }
  
  /* Rotation */
  
  public void UASetRotation (float rotation)
  {
    transform.localEulerAngles = new Vector3(rotation, 0, 0);
  }
  
}
