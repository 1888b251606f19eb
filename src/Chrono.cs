using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Time during which ContinuationPage is displayed and asking for skip/continue.
/// </summary>
public sealed class Chrono : Singleton<Chrono>
{
    /// <summary>
    /// HUD element which controls appearance of this HUD.
    /// </summary>
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Used to smooth the grabing animations.
    /// </summary>
    private Animatronic.Value appear;

    /// <summary>
    /// Handler called when the timer has reached its end.
    /// </summary>
    private System.Action callback = null;

    /// <summary>
    /// Progress bar of the chronometer.
    /// </summary>
    [SerializeField]
    private Image image = null;

    /// <summary>
    /// Normalized time remaining.
    /// </summary>
    private float timer;
    /// <summary>
    /// Speed of fullness of the progress bar, inverse of the seconds that must be wasted before the callback is called.
    /// </summary>
    private float speed;

    /// <summary>
    /// Initialize memory.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        canvasGroup = GetComponent<CanvasGroup>();
        appear = new Animatronic.Value(2, Animatronic.Value.LerpType.MagicalSinus, OnGrowth);
        // Disabled so Update does not count down before Run.
        enabled = false;
    }

    /// <summary>
    /// Animate the appearance and disappearance of this HUD.
    /// </summary>
    private void OnGrowth(float value)
    {
        transform.localScale = new Vector3(value, value, value);
        // Alpha drops only at exactly 0, so the HUD stays fully opaque while it scales.
        if (value == 0)
        {
            canvasGroup.alpha = 0;
        }
        else
        {
            canvasGroup.alpha = 1;
        }
    }

    /// <summary>
    ///  Start the time countdown.
    /// </summary>
    public static void Run(float seconds, System.Action onFinished)
    {
        // Being a singleton, I assume it's the most practical way to achieve this. One class doing everything else cannot hold all the behaviours required by this one.
        Chrono.i._Run(seconds, onFinished);
    }
    /// <summary>
    /// speed is 1/seconds, so 3 seconds gives 0.333 per second. 0 seconds gives infinite speed,
    /// which ends the countdown on the first Update.
    /// </summary>
    private void _Run(float seconds, System.Action onFinished)
    {
        // Register it and start animating.
        callback = onFinished;
        appear.PlayForward();

        // Full bar on start, it will be progressive with time flowing.
        timer = 1;

        // Change bar speed.
        speed = 1 / seconds;

        // Start time countdown.
        enabled = true;

        // The bar is shown full at once instead of on the next frame.
        image.fillAmount = timer;
    }

    /// <summary>
    /// Cancel the current countdown.
    /// </summary>
    public static void Stop()
    {
        // Stop with nothing running does nothing, so the hide animation is not replayed. The
        // callback is kept, but Update never calls it while disabled, and Run replaces it.
        if (!Chrono.i.enabled)
        {
            return;
        }

        Chrono.i.enabled = false;
        Chrono.i.appear.PlayBackward();
    }

    /// <summary>
    /// Update the progress bar.
    /// </summary>
    private void Update()
    {
        timer -= speed * Time.deltaTime;
        if (timer <= 0)
        {
            // Nomore time, abord mission.
            timer = 0;
            // Fires once: the component disables itself and the callback is cleared after running.
            enabled = false;

            appear.PlayBackward();

            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        image.fillAmount = timer;
    }
}
