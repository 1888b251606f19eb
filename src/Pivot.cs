/*
 * Turns and raises the object that holds the tower view. PlayStartAnimation spins and lifts it.
 * Once it is ready, Update eases its height toward Tower.GetLimit() and its yaw toward
 * targetAngle, which drags change. A tap, or a release without a drag, goes to Shooter. A win
 * switches to a slow constant spin, and a drag demonstration overrides both.
 */
using UnityEngine;

public sealed class Pivot : Singleton<Pivot>
{
	private Animatronic.Value startAnimation;
	private float targetHeight;
	private float spinAngle;
	private bool ready;
	private float currentAngle;
	private float targetAngle;
	private bool wantsPivot = false;
	private float lastPointerPosition;
	private bool endGameRotate = false;

	private bool dragDemo = false;
	private float dragTime;
	
	protected override void Awake ()
	{
		base.Awake();
		
		startAnimation = new Animatronic.Value(0.28f, Animatronic.Value.LerpType.EaseInOut, OnAnimation);
	}
	
	protected override void OnRefresh (Level level)
	{
		transform.eulerAngles = new Vector3(0, 0, 0);
    transform.position = new Vector3(0, 0, 0);
    currentAngle = 0;
    targetAngle = 0;
    ready = false;
    
    endGameRotate = false;
	}

	protected override void OnReadyToStart ()
	{
		ready = true;
	}

	protected override void OnLevelEnded (bool won)
	{
		if (won)
		{
			endGameRotate = true;
		}
	}

	public void PlayStartAnimation (float y, int spinCount)
  {
    targetHeight = y;
    // The turns are negative: spinCount 2 gives -720 degrees, scaled by the animated value.
    spinAngle = spinCount * -360;
    startAnimation.PlayForward(false);
  }

  private void OnAnimation (float value)
  {
    transform.eulerAngles = new Vector3(0, spinAngle * value, 0);
    transform.position = new Vector3(0, targetHeight * value, 0);
  }

  private void Update ()
  {
    if (ready)
    {
      transform.position = new Vector3(0, transform.position.y + (Tower.GetLimit() - transform.position.y) * 10 * Time.deltaTime, 0);
    }
    
    if (dragDemo)
    {
      // The cycle lasts four seconds. The angle rests for the first and last second, and in
      // between value runs from 0 to 2, swinging the angle from 20 through -20 and back.
      float value = (Time.time - dragTime) % 4;
      if (value < 1 || value > 3)
      {
        value = 0;
      }
      else
      {
        value -= 1;
      }
      targetAngle = Mathf.Cos(value * Mathf.PI) * 20;
      currentAngle = targetAngle;
      transform.eulerAngles = new Vector3(0, currentAngle, 0);
    }
    else if (endGameRotate)
    {
      transform.Rotate(new Vector3(0, -10 * Time.deltaTime, 0));
    }
    else if (ready)
    {
      currentAngle += (targetAngle - currentAngle) * 8 * Time.deltaTime;
      transform.eulerAngles = new Vector3(0, currentAngle, 0);
    }
  }

  protected override void OnDrag (Vector2 pointerPosition)
  {
    if (!ready || endGameRotate)
    {
      return;
    }

    if (wantsPivot)
    {
      float movement = Input.mousePosition.x - lastPointerPosition;
      // A drag across the full screen width adds 450 degrees, so on a 1080-pixel screen a
      // 108-pixel move adds 45.
      targetAngle += movement * 450 / Screen.width;
    }
    else
    {
      // The first drag event only records the pointer, so the angle doesn't jump by the distance
      // since the previous drag.
      wantsPivot = true;
    }
    lastPointerPosition = Input.mousePosition.x;
  }

  public void DemonstrateDrag ()
  {
    dragDemo = true;
    dragTime = Time.time;
  }

  public void StopDemonstrateDrag ()
  {
    dragDemo = false;
  }

  protected override void OnTap (Vector2 pointerPosition)
  {
    if (!ready)
    {
      return;
    }

    Shooter.i.AnticipateShoot();
  }

  protected override void OnRelease (Vector2 pointerPosition)
  {
    if (!ready)
    {
      return;
    }

    // A release that ends a drag is consumed here, so pivoting never fires a shot.
    if (wantsPivot)
    {
      wantsPivot = false;
    }
    else
    {
      Shooter.i.Shoot();
    }
  }
	
}
