using UnityEngine;

/// <summary>
/// One level: its number, its colours, the balls left and the score.
/// </summary>
public sealed class Level
{
    /// <summary>
    /// Order in which palette indexes enter the levels, shuffled after each win.
    /// </summary>
    private static int[] colorTemplate;

    private readonly int number;
    /// <summary>
    /// Palette indexes the tower is built with.
    /// </summary>
    public readonly int[] colors;
    public int ballsLeft;
    public int score;
    public bool success;

    public Level(int number, int score)
    {
        this.number = number;
        this.score = score;

        if (colorTemplate == null)
        {
            colorTemplate = new int[Parameters.NORMAL_BLOCK_COLORS.Length];
            for (int i = 0; i < colorTemplate.Length; i++)
            {
                colorTemplate[i] = i;
            }
        }

        // One more colour every four levels, as long as the palette holds them.
        colors = new int[Mathf.Min(3 + (number - 1) / 4, colorTemplate.Length)];
        System.Array.Copy(colorTemplate, colors, colors.Length);

        // Twenty balls, and one more every two levels.
        ballsLeft = 20 + number / 2;
    }

    public static explicit operator int(Level level)
    {
        return level.number;
    }

    /// <summary>
    /// Shuffle the colour order for the next levels.
    /// </summary>
    public static void CreateNewColorTemplate()
    {
        for (int i = colorTemplate.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            int temp = colorTemplate[i];
            colorTemplate[i] = colorTemplate[j];
            colorTemplate[j] = temp;
        }
    }
}
