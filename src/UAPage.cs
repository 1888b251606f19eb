using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel to shape the tower by hand; ending an edit rebuilds it.
/// </summary>
public sealed class UAPage : Singleton<UAPage>
{
    /// <summary>
    /// Fallen blocks sink instead of floating.
    /// </summary>
    public static bool noFloat;
    /// <summary>
    /// Fallen blocks make no splash.
    /// </summary>
    public static bool noSplash;

    public InputField nbOfFloors;
    public InputField nbOfBlocksPerFloors;
    public InputField floorHeight;
    public InputField nbOfFloorsPlayable;
    /// <summary>
    /// Hex colours separated by spaces or commas.
    /// </summary>
    public InputField blocksColors;

    protected override void Awake()
    {
        base.Awake();

        foreach (InputField field in new[] { nbOfFloors, nbOfBlocksPerFloors, floorHeight, nbOfFloorsPlayable, blocksColors })
        {
            field.onEndEdit.AddListener(text => Tower.i.RebuildTower());
        }
    }

    /// <summary>
    /// Colours typed in the colour field, or null when it is empty.
    /// </summary>
    public Color[] GetCustomBlocksColors()
    {
        string[] hexes = blocksColors.text.Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (hexes.Length == 0)
        {
            return null;
        }
        return System.Array.ConvertAll(hexes, Utility.HexToColor);
    }
}
