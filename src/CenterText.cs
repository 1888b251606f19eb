using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Soft text which animate at the center of the screen.
/// </summary>
public sealed class CenterText : Singleton<CenterText>
{
    /// <summary>
    /// Animation attached to this GameObject.
    /// </summary>
    private Animation anim;
    /// <summary>
    /// Content of the text.
    /// </summary>
    private Text text;
    /// <summary>
    /// Handler called when animation reach its end.
    /// </summary>
    private System.Action onFinished;

    /// <summary>
    /// Index is used when we need to display a message, and display it with index makes easier the translations.
    /// </summary>
    [SerializeField]
    private string[] texts = null;

    /// <summary>
    /// Prepare memory.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        anim = GetComponent<Animation>();
        text = GetComponent<Text>();

        // The message stays hidden at zero scale with its text disabled until Play.
        transform.localScale = Vector3.zero;
        text.enabled = false; // Must be enabled using a message received from the controller.

        // Translate all possible texts.
        for (int i = 0; i < texts.Length; i++)
        {
            // Translated once in place. Play takes indexes into this array, so its order must stay
            // fixed; Shooter plays 0 and 3.
            texts[i] = Translator.Translate(texts[i]);
        }
    }

    /// <summary>
    /// Start playing a message.
    /// </summary>
    public void Play(int i, string animName, System.Action onStarted = null, System.Action onFinished = null)
    {
        // Setup callback, may be null.
        text.text = texts[i];
        text.enabled = true;
        // A message started before the previous one ends replaces its pending callback, which then
        // never runs.
        this.onFinished = onFinished;

        if (onStarted != null)
        {
            onStarted();
        }

        // Prevent crash when display is not active, but for the sake of callbacks, still play the message.
        if (gameObject.activeInHierarchy)
        {
            // Play message with available animation.
            anim.Play(animName, PlayMode.StopAll);
            // Re-enables Update so it can detect the end of the animation.
            enabled = true;
        }
        else if (onFinished != null)
        {
            // Callback, even if we do nothing.
            onFinished();
        }
    }

    /// <summary>
    /// Check if animation finished playing which end to hide and call callback.
    /// </summary>
    private void Update()
    {
        if (anim.isPlaying)
        {
            // Lock update until the end of animation.
            return;
        }

        text.enabled = false;
        if (onFinished != null)
        {
            onFinished();
        }
        onFinished = null;

        // We don't need this anymore, stop it to save speed.
        enabled = false;
    }
}
