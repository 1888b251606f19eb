/*
 * Wires this object's Button to open Game Center and submit the current level as a score, and
 * submits it again whenever a level ends in a win.
 */
using UnityEngine.UI;

public sealed class GameCenterButton : Singleton<GameCenterButton>
{
    public const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

    Button button;

    protected override void Awake ()
    {
        base.Awake ();
        button = GetComponent<Button> ();
        button.onClick.AddListener ( OnClick );
    }

    void OnClick ()
    {
        GameCenter.Show ();
        GameCenter.SendScore ( LEADERBOARD_ID, (int)Neuron.GetCurrentLevel () );
    }

    protected override void OnLevelEnded ( bool win )
    {
        if ( win )
        {
            GameCenter.SendScore ( LEADERBOARD_ID, (int)Neuron.GetCurrentLevel () );
        }
    }
}
