using UnityEngine;

/// <summary>
/// Constants of the game.
/// </summary>
public static class Parameters
{
    /// <summary>
    /// Floors of the tower: two more each level, up to 30.
    /// </summary>
    public static float NB_OF_FLOORS { get { return Mathf.Min(10 + 2 * Controller.GetLevelFloat(), 30); } }
    public const float NB_OF_BLOCK_PER_FLOOR = 10;
    /// <summary>
    /// Top floors unlocked at once.
    /// </summary>
    public const float TOWER_FLOORS_PLAYABLE = 8;
    public const float FLOOR_HEIGHT = 0.1f;

    /// <summary>
    /// Share of the blocks to bring down to win.
    /// </summary>
    public const float CLEAN_PERCENT_TO_PASS_LEVEL = 0.8f;
    /// <summary>
    /// Reach of an explosion beyond the block's own radius.
    /// </summary>
    public const float EXPLODE_RADIUS_EFFECT = 0.02f;

    public static readonly Color[] NORMAL_BLOCK_COLORS =
    {
        Utility.HexToColor("E74C3C"), Utility.HexToColor("3498DB"), Utility.HexToColor("F1C40F"), Utility.HexToColor("2ECC71"),
        Utility.HexToColor("9B59B6"), Utility.HexToColor("E67E22"), Utility.HexToColor("1ABC9C"), Utility.HexToColor("FF6F91"),
    };
    /// <summary>
    /// Colours told apart with any colour blindness, in the order of the normal ones.
    /// </summary>
    public static readonly Color[] COLORBLIND_BLOCK_COLORS =
    {
        Utility.HexToColor("D55E00"), Utility.HexToColor("0072B2"), Utility.HexToColor("F0E442"), Utility.HexToColor("009E73"),
        Utility.HexToColor("CC79A7"), Utility.HexToColor("E69F00"), Utility.HexToColor("56B4E9"), Utility.HexToColor("FFFFFF"),
    };

    /// <summary>
    /// Vibration lengths, in milliseconds.
    /// </summary>
    public const int VIBRATION_ON_BALL_BLOCK_COLLISION = 40;
    public const int VIBRATION_ON_BALL_BLOCK_WRONG_COLLISION = 20;
    public const int VIBRATION_ON_BLOCK_EXPLODES = 15;
    public const int VIBRATION_ON_LOCK_BLOCKS = 10;
    public const int VIBRATION_ON_UNLOCK_BLOCKS = 30;
    public const int VIBRATION_ON_WIN = 200;
    public const int VIBRATION_ON_LOSE = 100;
}
