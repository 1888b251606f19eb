using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represent the interactions through the aiming stage of the board.
/// </summary>
public sealed class Shooter : Singleton<Shooter>
{
    /// <summary>
    /// String formatter for the ballsLeft label.
    /// </summary>
    private const string FORMATTER = "{0}";
    /// <summary>
    /// Size of the projectile on screen.
    /// </summary>
    private float BALL_SIZE;

    /// <summary>
    /// Contains the 3D ball displayed when aiming.
    /// </summary>
    private Transform ballTransform;
    /// <summary>
    /// Ball renderer containing his material.
    /// </summary>
    private MeshRenderer ballMeshRenderer;
    /// <summary>
    /// Smooth effect when displaying the ball.
    /// </summary>
    private Animatronic.Value growth;

    /// <summary>
    /// Contains the number of balls left.
    /// </summary>
    [SerializeField]
    private Text text = null;

    /// <summary>
    /// Position last touched, wainting to get ready to shoot.
    /// </summary>
    private Vector3 hitPoint;
    /// <summary>
    /// Block last hit, waiting for a confirmation to shoot.
    /// </summary>
    private Block hitBlock;
    /// <summary>
    /// True if the user holds his finger on a valid position.
    /// </summary>
    private bool hitValidated = false;

    /// <summary>
    /// Color that will be thrown by the player.
    /// </summary>
    private int currentColor;
    /// <summary>
    /// Is the next color request is "rewarded", meaning it will be the easiest color remaining.
    /// </summary>
    private bool selectEasiestColor = false;


    /// <summary>
    /// Assure processing order.
    /// </summary>
    public override int GetPriority()
    {
        // Tower returns -2. Keep this value in that relative order, because OnRefresh here samples
        // Tower's colour table, which Tower's own OnRefresh rebuilds.
        return -1;
    }

    /// <summary>
    /// Put required objects into memory.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // This is not a constant because UASetBallSize overwrites it at runtime.
        BALL_SIZE = 0.1f;

        ballTransform = transform.GetChild(0);
        ballMeshRenderer = ballTransform.GetComponent<MeshRenderer>();
        growth = new Animatronic.Value(2, Animatronic.Value.LerpType.MagicalSinus, OnGrowth);
    }

    /// <summary>
    /// Animate the appearance of the 3D Ball.
    /// </summary>
    private void OnGrowth(float value)
    {
        // While the counter is hidden (after the last ball or on a loss), animation frames leave
        // the ball as it is. After a win they still apply, so the backward play in OnLevelEnded
        // can shrink it.
        if (!text.enabled && !Controller.HasWon())
        {
            return;
        }

        float scale = value * BALL_SIZE;
        ballTransform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Adjust aiming tools to a new level.
    /// </summary>
    protected override void OnRefresh(Level level)
    {
        // On level 1 the first shot uses the first entry of the level's colours, if that colour is
        // still in the tower. Other levels draw at random.
        if ((int)level == 1)
        {
            SelectColor(0);
        }
        else
        {
            SelectColor(-1);
        }

        // The ball stays at zero scale until OnReadyToStart grows it.
        ballTransform.localScale = new Vector3(0, 0, 0);
        text.text = string.Format(FORMATTER, level.ballsLeft);

        // The reward flag is cleared only here, so after a rewarded video every colour drawn until
        // the next refresh is the easiest one.
        selectEasiestColor = false;
    }

    /// <summary>
    /// Now that curtain has gone up, we can start displaying the aiming tools.
    /// </summary>
    protected override void OnReadyToStart()
    {
        ballMeshRenderer.enabled = true;
        growth.PlayForward();

        text.enabled = true;
    }

    /// <summary>
    /// Send order of shoot simulation to the controller along with elements to process.
    /// </summary>
    protected override void OnBallShot(Vector3 destination, Block target)
    {
        Ball ball = Recyclable<Ball>.Get();
        ball.Shoot(BALL_SIZE, currentColor, ballTransform.position, destination, target);

        // Shoot decrements ballsLeft before broadcasting the shot, so zero here means this was the
        // last ball.
        Level level = Neuron.GetCurrentLevel();
        if (level.ballsLeft == 0)
        {
            ballTransform.localScale = new Vector3(0, 0, 0);

            text.enabled = false;
            // This waits 3 seconds before the continue page. If OnLevelEnded runs first,
            // Chrono.Stop cancels the countdown and OnChronoEnded never fires.
            Chrono.Run(3, OnChronoEnded);
        }
        else
        {
            if (level.ballsLeft == 1)
            {
                // Level is almost running out, display a silent message of encouragment.
                CenterText.i.Play(0, "neutral");
            }
            text.text = string.Format(FORMATTER, level.ballsLeft);

            SelectColor(-1);
            growth.PlayForward();
        }
    }

    /// <summary>
    /// Stop all animations and hide them.
    /// </summary>
    protected override void OnLevelEnded(bool win)
    {
        Chrono.Stop();
        growth.PlayBackward();
        text.enabled = false;
    }

    /// <summary>
    /// Display ContinuationPage to request the decision from the player.
    /// </summary>
    private void OnChronoEnded()
    {
        if (!ContinuePage.i.Show(OnContinueDecided))
        {
            // No continuation allowed, go directly to the loose page.
            Controller.Loses();
        }
    }

    /// <summary>
    /// Handler fired upon Continue/Skip choice has been made.
    /// Either ask for a VideoAd or really end the level.
    /// </summary>
    private void OnContinueDecided(bool decision)
    {
        if (decision)
        {
            // Player asked for an extension
            Ads.i.ShowRewardedVideo(OnVideoWatched, OnVideoFailedToShow);
        }
        else
        {
            // Player passed, game over.
            Controller.Loses();
        }
    }

    /// <summary>
    /// When the video could not be shown, the player is granted the reward anyway.
    /// </summary>
    private void OnVideoFailedToShow()
    {
        // A video that cannot be shown counts the same as a completed one.
        OnVideoWatched(true);
    }

    /// <summary>
    /// Once the video has ended, we grant the player an extra three balls.
    /// </summary>
    private void OnVideoWatched(bool complete)
    {
        if (complete)
        {
            // Item has been rewarded, restart game like it was a new level.
            Neuron.GetCurrentLevel().ballsLeft += 3;
            // Set before SelectColor so the reward colour is the one with the most blocks left in
            // the tower.
            selectEasiestColor = true;
            text.text = string.Format(FORMATTER, Neuron.GetCurrentLevel().ballsLeft);

            SelectColor(-1);

            // Re-enabled before PlayForward, because with the counter hidden OnGrowth ignores the
            // animation and the ball would stay at zero scale.
            text.enabled = true;
            growth.PlayForward();

            // Play a message few moments after the Chrono message was displayed.
            Invoke("Play3Balls", 0.25f);
            // The 3 reported here must match the 3 balls added above.
            Analytics.SendResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "ball", 3, "reward", "videoAd");
        }
        else
        {
            // Video not completed, game over.
            Controller.Loses();
        }
    }

    /// <summary>
    /// Play a very articulated message that we give more balls to the player.
    /// </summary>
    private void Play3Balls()
    {
        CenterText.i.Play(3, "positive2");
    }


    /// <summary>
    /// Process user touch on screen, and select a target if required.
    /// </summary>
    public void AnticipateShoot()
    {
        // A new potential target is selected, invalidate any previous one.
        hitValidated = false;

        // Control touch only if game is started and if a takeoff is possible.
        if (Controller.HasWon())
        {
            return;
        }

        // Every early return leaves hitValidated false, so Shoot falls back to a raycast at the
        // release position.
        Level level = Neuron.GetCurrentLevel();
        if (level.ballsLeft == 0)
        {
            return;
        }

        // Fire a raycast into the scene to see if we touched something blockable.
        Vector3 mousePosition = new Vector3(
            Mathf.Clamp(Input.mousePosition.x, 0, Screen.width),
            Mathf.Clamp(Input.mousePosition.y, 0, Screen.height),
            0
        );
        // The pointer is clamped to the screen, so a touch outside the window still casts from the
        // edge; the ray reaches 1000 units.
        Ray ray = Camera.main.ScreenPointToRay(mousePosition);
        RaycastHit hit;
        if (!Physics.Raycast(ray, out hit, 1000))
        {
            return;
        }

        // Retrieve the block
        Block block = hit.transform.GetComponent<Block>();
        if (block == null || block.IsLocked())
        {
            // Touched object is not a valid target.
            return;
        }

        // Keep track of target for later VALIDATION.
        hitValidated = true;
        hitBlock = block;
        hitPoint = hit.point;
    }

    /// <summary>
    /// Validate a chosen target and send it to the controller.
    /// </summary>
    public void Shoot()
    {
        if (Controller.HasWon())
        {
            return;
        }

        Level level = Neuron.GetCurrentLevel();
        if (level.ballsLeft == 0)
        {
            // Game is about to end, preventing more balls being spawned.
            return;
        }

        // Both branches decrement ballsLeft before BallShot, because OnBallShot reads the new
        // count to detect the last ball.
        if (hitValidated)
        {
            // Last target selected has been confirmed, send it to controller.
            level.ballsLeft--;
            Neuron.BallShot(hitPoint, hitBlock);
        }
        else
        {
            // No target selected prior to shot, we are maybe doing the touch and release action
            Vector3 mousePosition = new Vector3(
                Mathf.Clamp(Input.mousePosition.x, 0, Screen.width),
                Mathf.Clamp(Input.mousePosition.y, 0, Screen.height),
                0
            );
            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, 1000))
            {
                return;
            }

            Block block = hit.transform.GetComponent<Block>();
            if (block == null || block.IsLocked())
            {
                // Target is not valid, abord shoot.
                return;
            }

            level.ballsLeft--;
            Neuron.BallShot(hit.point, block);
        }
    }

    /// <summary>
    /// Called by block when requesting temporary color only.
    /// </summary>
    public void ChangeColorIfNeeded(int color)
    {
        // Tower calls this when the last block of a colour leaves the tower. The ball is redrawn
        // only if that colour is the one loaded.
        if (currentColor != color)
        {
            return;
        }
        ForceChangeColor();
    }

    /// <summary>
    /// Display on screen the current color and play the visual effect.
    /// </summary>
    public void ForceChangeColor()
    {
        SelectColor();
        growth.PlayForward();
    }

    /// <summary>
    /// Select color and send it to controller.
    /// </summary>
    private void SelectColor(int notRandom = -1)
    {
        // notRandom is an index into the level's colours (-1 for random), and the result is a
        // colour index. Up to 10 plain random retries avoid repeating the current colour. So a
        // forced or easiest pick equal to the current colour gets replaced, and with a single
        // colour left the repeat stands.
        int candidate = Tower.SampleColor(notRandom, selectEasiestColor);
        // We want to prevent having the same color twice, force random is the case.
        for (int tryNumber = 0; currentColor == candidate && tryNumber < 10; candidate = Tower.SampleColor(-1), tryNumber++) ;
        currentColor = candidate;

        // Send new color to controller.
        Neuron.ColorSelected(Tower.GetColor(candidate));
    }

    /// <summary>
    /// Paint the ball in appropriate color.
    /// </summary>
    protected override void OnColorSelected(Color color)
    {
        ballMeshRenderer.material.color = color;
    }

    /// <summary>
    /// Access the selected color from outside to display the next target color.
    /// </summary>
    public int GetColor()
    {
        return currentColor;
    }



    #region UNITY_EDITOR
    /// <summary>
    /// Change size.
    /// </summary>
    /// <param name="size"></param>
    public void UASetBallSize(float size)
    {
        BALL_SIZE = size;
        // Applied at full size at once, without the growth animation.
        ballTransform.localScale = new Vector3(BALL_SIZE, BALL_SIZE, BALL_SIZE);
    }

    /// <summary>
    /// Set the number of balls left.
    /// </summary>
    public void UASetBallsLeft(int count)
    {
        Level level = Neuron.GetCurrentLevel();
        level.ballsLeft = count;
        text.text = string.Format(FORMATTER, level.ballsLeft);
    }
    #endregion
}
