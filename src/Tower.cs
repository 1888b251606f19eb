using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of the level tower game.
/// Contains some useful methods to change state of the tower.
/// </summary>
public sealed class Tower : Singleton<Tower>
{
    /// <summary>
    /// All floors created.
    /// </summary>
    private static Block[][] floors;
    /// <summary>
    /// Number of alive blocks per floor, when reaching 0 the floor is destroyed.
    /// </summary>
    private static int[] floorCounts;
    /// <summary>
    /// Index of the highest playable floor.
    /// </summary>
    private static int maxFloor;

    /// <summary>
    /// Colors currently available in the tower.
    /// </summary>
    private static readonly Dictionary<int, int> colorsLeft = new Dictionary<int, int>();

    /// <summary>
    /// Colors defined for each level.
    /// </summary>
    private static int[] baseColors;
    /// <summary>
    /// Special colors, if any.
    /// </summary>
    private static Color[] uaColors;

    /// <summary>
    /// Keep track of base block count to calculate percentages of destruction.
    /// </summary>
    private static float totalCount;
    /// <summary>
    /// Used to automatically empty the tower once all is destroyed.
    /// </summary>
    private static int aliveCount;

    /// <summary>
    /// Y coordinate of the highest playable floor.
    /// </summary>
    private static float height;

    /// <summary>
    /// Y distance between two floors.
    /// </summary>
    private static float floorHeight;
    /// <summary>
    /// Number of floors in the tower.
    /// </summary>
    private static int nbOfFloors;
    /// <summary>
    /// Number of blocks per floor in the tower.
    /// </summary>
    private static int nbOfBlocksPerFloor;
    /// <summary>
    /// Top floor which has been built, excluding top floors.
    /// </summary>
    private static int floorsPlayable;
    /// <summary>
    /// Angular distance between each floor.
    /// </summary>
    private static float angleOffset;

    /// <summary>
    /// Color displayed when tower appears.
    /// </summary>
    private Color baseLockedColor;
    /// <summary>
    /// Current color of the locked blocks.
    /// </summary>
    private Color currentLockedColor;
    /// <summary>
    /// Last floor which will be blackened.
    /// May not be max, because some floors are out of the play zone (top floors).
    /// </summary>
    private int endBlacken;
    /// <summary>
    /// Current floor blackened.
    /// </summary>
    private int lastFloorBlackened;
    /// <summary>
    /// Wave animation to black the content at start.
    /// </summary>
    private Animatronic.Value blackenAnim;

    /// <summary>
    /// Base shape index of the towwer.
    /// </summary>
    private int baseShape;

    /// <summary>
    /// Is tower config modified by UI?
    /// </summary>
    private bool nbOfFloorsUA;
    /// <summary>
    /// Is tower config modified by UI?
    /// </summary>
    private bool nbOfBlocksPerFloorUA;
    /// <summary>
    /// Is tower config modified by UI?
    /// </summary>
    private bool floorHeightUA;
    /// <summary>
    /// Is tower config modified by UI?
    /// </summary>
    private bool floorsPlayableUA;

    /// <summary>
    /// When lock blocks, do they suggest by their original color what to shoot?
    /// </summary>
    private bool lockedBlocksHaveColor = true;

    /// <summary>
    /// Initialize memory.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        blackenAnim = new Animatronic.Value(4, Animatronic.Value.LerpType.Linear, OnBlackenBlocks);
        baseLockedColor = Utility.HexToColor("353535");
        currentLockedColor = baseLockedColor;

        // This is the fraction of a block's angle each floor turns relative to the one below. With
        // 10 blocks per floor (36° each), 0.5 gives 18° per floor.
        angleOffset = 0.5f;
    }

    /// <summary>
    /// Assure processing order.
    /// </summary>
    public override int GetPriority()
    {
        // Lower than Shooter's -1, because Shooter's colour sampling depends on colorsLeft, which
        // OnRefresh here rebuilds.
        return -2;
    }

    /// <summary>
    /// Access the relative color of block, given its index in its list.
    /// </summary>
    public static Color GetColor(int i)
    {
        // i indexes the palette, and custom colours replace both palettes. The colour-blind flag
        // is read on every call, so toggling it changes every colour looked up afterwards.
        return uaColors == null ? (ColorblindButton.isOn ? Parameters.COLORBLIND_BLOCK_COLORS[i] : Parameters.NORMAL_BLOCK_COLORS[i]) : uaColors[i];
    }

    /// <summary>
    /// Select a color for the next shoot, can be forced and/or select an unavailable one but those options are here for the events.
    /// </summary>
    public static int SampleColor(int forceColor = -1, bool sampleEasiest = false)
    {
        if (colorsLeft.Count == 0)
        {
            // Should never happen
            return 0;
        }

        // forceColor is an index into baseColors, not a colour index, and out-of-range values are
        // ignored. The random loop below ends because every key of colorsLeft was drawn from
        // baseColors by BuildTower.
        int influencedColor = -1;
        // If we want a certain color, we prioritize it.
        if (forceColor >= 0 && forceColor < baseColors.Length)
        {
            influencedColor = baseColors[forceColor];
        }

        // Easiest means the most blocks left in colorsLeft. Ties keep the first entry met, and any
        // forced colour is overridden.
        if (sampleEasiest)
        {
            // Reward event! Let's give user the easiest color remaining present in tower.
            float count = 0;
            foreach (KeyValuePair<int, int> remaining in colorsLeft)
            {
                if (remaining.Value > count)
                {
                    count = remaining.Value;
                    influencedColor = remaining.Key;
                }
            }
        }
        else
        {
            // Validate color is still present.
            while (!colorsLeft.ContainsKey(influencedColor))
            {
                // We use directly the right index, which is baseColors[randomValue] not just randomValue.
                influencedColor = baseColors[Random.Range(0, baseColors.Length)];
            }
        }
        // The result is always a key of colorsLeft, so never a colour with no block left.
        return influencedColor;
    }

    /// <summary>
    /// Rebuild the tower based on last received level.
    /// </summary>
    protected override void OnRefresh(Level level)
    {
        // Each value set from the editor panel survives level changes until its field is cleared
        // or fails to parse.
        if (!nbOfFloorsUA)
        {
            nbOfFloors = Mathf.FloorToInt(Parameters.NB_OF_FLOORS);
        }

        if (!nbOfBlocksPerFloorUA)
        {
            nbOfBlocksPerFloor = Mathf.FloorToInt(Parameters.NB_OF_BLOCK_PER_FLOOR);
        }

        if (!floorsPlayableUA)
        {
            floorsPlayable = Mathf.FloorToInt(Parameters.TOWER_FLOORS_PLAYABLE);
        }

        if (!floorHeightUA)
        {
            floorHeight = Parameters.FLOOR_HEIGHT;
        }

        // With custom colours, baseColors stays the identity list built by RebuildTower.
        if (uaColors == null)
        {
            baseColors = level.colors;
        }

        BuildTower();
    }

    /// <summary>
    /// Given a shape, ask it the radial multiplier.
    /// </summary>
    private Vector3 PlaceBlockGivenShape(int shape, float r, float angle, float height, float offset)
    {
        // Shape 1 scales r by the smaller of 1/|sin| and 1/|cos| of the angle from the floor
        // offset, divided by 1.2 and capped at 1.1 r. At 0 this gives r/1.2, about 0.83 r; at 45°
        // it gives 1.41/1.2 = 1.18, which is capped to 1.1 r. Other shapes place blocks on a
        // circle.
        if (shape == 1)
        {
            // HEXAGONAL
            float invSin = Mathf.Sin(angle - offset);
            // 1000 stands in for the division by zero and always loses to the other factor in Min.
            if (invSin == 0)
            {
                invSin = 1000;
            }
            else
            {
                invSin = 1 / Mathf.Abs(invSin);
            }

            float invCos = Mathf.Cos(angle - offset);
            if (invCos == 0)
            {
                invCos = 1000;
            }
            else
            {
                invCos = 1 / Mathf.Abs(invCos);
            }

            r = Mathf.Min(r * Mathf.Min(invSin, invCos) / 1.2f, r * 1.1f);
            return new Vector3(r * Mathf.Cos(angle), height, r * Mathf.Sin(angle));
        }

        return new Vector3(r * Mathf.Cos(angle), height, r * Mathf.Sin(angle));
    }

    /// <summary>
    /// Create all blocks and the whole tower given parameters.
    /// </summary>
    private void BuildTower()
    {
        // Cleared and recounted for the new blocks, so colours of the old tower never reach
        // sampling.
        colorsLeft.Clear();

        // floors is null only before the first build.
        if (floors != null)
        {
            // Kill all blocks.
            foreach (Block[] floor in floors)
            {
                if (floor == null)
                {
                    continue;
                }
                foreach (Block block in floor)
                {
                    if (block == null)
                    {
                        continue;
                    }
                    block.Kill();
                }
            }
        }

        // Prepare blackening effect.
        endBlacken = nbOfFloors - floorsPlayable - 1;
        // endBlacken is the highest locked floor. With 20 floors and 8 playable, floors 12 to 19
        // start active and floors 0 to 11 get blackened. A negative value means there is no locked
        // floor, and OnReadyToStart skips the animation.
        lastFloorBlackened = -1;

        // Start Y position of the first floor.
        height = transform.position.y + floorHeight * 0.5f;

        // Prepare angle of rotation.
        float blockAngle = 2 * Mathf.PI / nbOfBlocksPerFloor;

        // The place used to set a block must be computed from the angle covered by a block.
        float flatToDiagonal = Mathf.Sin(blockAngle * 0.5f);

        // This makes blockDiagonalRadius = sin(half angle) × radiusF and puts the outer edge at
        // 0.45. With 10 blocks, sin 18° = 0.309, which gives 0.106 and a ring radius of 0.344.
        float blockDiagonalRadius = flatToDiagonal * 0.45f / (1 + flatToDiagonal);

        // Angle of rotation.
        float floorAngleOffset = 0;

        // Base radius front to back.
        float radiusF = 0.45f - blockDiagonalRadius;

        floors = new Block[nbOfFloors][];
        floorCounts = new int[nbOfFloors];

        for (int floorIndex = 0; floorIndex < nbOfFloors; floorIndex++)
        {
            Block[] floorContent = new Block[nbOfBlocksPerFloor];
            for (int blockIndex = 0; blockIndex < nbOfBlocksPerFloor; blockIndex++)
            {
                Block block = Recyclable<Block>.Get();

                float angle = blockIndex * blockAngle + floorAngleOffset;
                int colorIndex = baseColors[Random.Range(0, baseColors.Length)];

                // Apply curve transformation.
                if (floorWaveCount > 0)
                {
                    // The wave fits floorWaveCount cosine periods over floorHeight × (floors - 1),
                    // with ±5% radius at the default 0.05 amplitude. The phase uses world height,
                    // so it shifts with the tower's y position.
                    radiusF = (0.45f - blockDiagonalRadius) * (1 + Mathf.Cos(height * floorWaveCount * Mathf.PI * 2 / (floorHeight * (nbOfFloors - 1))) * floorWaveAmplitude);
                }

                block.Place(floorIndex, PlaceBlockGivenShape(baseShape, radiusF, angle, height, floorAngleOffset), blockDiagonalRadius, floorHeight, colorIndex);
                // Radians are converted to degrees and negated, because Unity's Y rotation turns
                // the opposite way to the angle used for x and z. This keeps each block facing
                // along its radial position.
                block.transform.eulerAngles = new Vector3(0, -angle * 180 / Mathf.PI, 0);
                floorContent[blockIndex] = block;
                if (colorsLeft.ContainsKey(colorIndex))
                {
                    colorsLeft[colorIndex]++;
                }
                else
                {
                    colorsLeft.Add(colorIndex, 1);
                }

                // Setting playable floors.
                if (floorIndex >= nbOfFloors - floorsPlayable)
                {
                    // Only the top floorsPlayable floors start active; lower floors stay locked
                    // until BlockFell unlocks them.
                    block.Activate();
                }
            }
            floors[floorIndex] = floorContent;
            floorCounts[floorIndex] = nbOfBlocksPerFloor;
            maxFloor = nbOfFloors - 1;

            // Prepare next floor's height.
            height += floorHeight;

            // And angle.
            floorAngleOffset += angleOffset * blockAngle;
        }
        // After the loop, height sits half a floor above the last centre, and the step below
        // lowers it to the tower top. At y 0 with 3 floors of 0.1, centres are 0.05, 0.15 and
        // 0.25, and height ends at 0.3.
        aliveCount = nbOfFloors * nbOfBlocksPerFloor;
        totalCount = aliveCount;

        // Setting to the level of the highest playable floor.
        height -= floorHeight * 0.5f;
    }

    /// <summary>
    /// Called by a block when it is exploded, the block is not fell but placed a floor lower.
    /// </summary>
    public static void BlockExploded(int floor, int color)
    {
        // Walking the block down every floor leaves one fewer block on the starting floor, plus
        // the floor 0 bookkeeping. Each step may also lower maxFloor.
        while (floor >= 0)
        {
            // Simulate a fall on every floor below.
            BlockFell(floor, color);
            floor--;
        }
    }

    /// <summary>
    /// Called by a block when destruction is about to be played, let's update internal counters.
    /// </summary>
    public static void BlockFell(int floor, int color)
    {
        // Above floor 0, a fallen block moves into the floor below instead of leaving the tower.
        if (floor == 0)
        {
            // We hit the floor! count now.
            aliveCount--;

            if (colorsLeft.ContainsKey(color))
            {
                // Last block of that color has been thrown, forcing the shooter to change his color.
                if (colorsLeft[color] == 1)
                {
                    // Removed before the Shooter redraws, so the redraw cannot pick this colour
                    // again.
                    colorsLeft.Remove(color);
                    Shooter.i.ChangeColorIfNeeded(color);
                }
                else
                {
                    colorsLeft[color]--;
                }
            }

            // With 100 blocks and a 0.8 threshold, the level is won when the 80th block reaches
            // floor 0. Zeroing aliveCount makes this guard fail afterwards, so Wins runs once per
            // tower.
            if (aliveCount > 0 && (totalCount - aliveCount) / totalCount >= Parameters.CLEAN_PERCENT_TO_PASS_LEVEL)
            {
                // Player has destroyed the asked percent to win, allow him to skip destroying all blocks.
                aliveCount = 0;

                if (!Neuron.IsPlaying())
                {
                    // Worst case ever, shooter has not fired yet! Auto fire and spread this order to all controllers.
                    Neuron.BallShot(Vector3.zero, null);
                }

                Controller.Wins();
            }
        }
        else
        {
            // Floor above can now wait a little less.
            floorCounts[floor - 1]++;
        }

        floorCounts[floor]--;
        // Only emptying the top floor lowers maxFloor and height, and only by one floor each time.
        if (floorCounts[floor] == 0 && floor == maxFloor)
        {
            // Floor is empty, destroy it and any subsequent ones.
            maxFloor--;
            height -= floorHeight;

            // Try to access a floor above (floors at the top are not activated by default).
            int above = floor - floorsPlayable;
            // The floor floorsPlayable below the emptied one is unlocked, keeping the active band
            // that tall. With 20 floors and 8 playable, emptying floor 19 unlocks floor 11. The
            // index is negative when no locked floor remains.
            if (above >= 0)
            {
                // Actually a floor above, let's unlock it.
                Tower.i.ActivateFloor(above);
            }
        }
    }

    /// <summary>
    /// Unlock all blocks of the selected floor.
    /// </summary>
    private void ActivateFloor(int floor)
    {
        // Activate all blocks of the floor.
        foreach (Block block in floors[floor])
        {
            block.Activate();
        }

        // Give a hint to player that something has changed.
        Device.Vibrate(Parameters.VIBRATION_ON_UNLOCK_BLOCKS, false);
    }

    /// <summary>
    /// Y value of the highest playable floor.
    /// </summary>
    public static float GetHeight()
    {
        return height;
    }

    /// <summary>
    /// Y value of the level which marks the limit of the building.
    /// </summary>
    /// <returns></returns>
    public static float GetLimit()
    {
        // This is the bottom of the active band, clamped at 0. A height of 3.0, floor height 0.1
        // and 8 playable floors give 2.2.
        return Mathf.Max(0, height - (floorHeight * floorsPlayable));
    }

    /// <summary>
    /// Number of floors in the tower.
    /// </summary>
    public static int GetNBOfFloors()
    {
        return nbOfFloors;
    }

    /// <summary>
    /// Height between a floor and the floor above.
    /// </summary>
    public static float GetFloorHeight()
    {
        return floorHeight;
    }

    /// <summary>
    /// Percent of destroyed blocks normalized by checking the percentage required to pass the level.
    /// If this is 1.0f player wins.
    /// </summary>
    public static float GetProgression()
    {
        // Normalised by the pass threshold: 100 blocks, a 0.8 threshold and 40 down give 0.5. It
        // is clamped because aliveCount is zeroed on a win.
        return Mathf.Clamp01((totalCount - aliveCount) / (totalCount * Parameters.CLEAN_PERCENT_TO_PASS_LEVEL));
    }

    /// <summary>
    /// Animation which blackens the floors progressivelly.
    /// </summary>
    /// <param name="value"></param>
    private void OnBlackenBlocks(float value)
    {
        if (!lockedBlocksHaveColor)
        {
            return;
        }
        // Check we are not reaching the next floor animation effect.
        int floor = Mathf.FloorToInt(value * endBlacken);
        // value runs from 0 to 1, and the loop catches up when one frame crosses several floors.
        // Floor endBlacken is reached only at 1, and BuildTower resets lastFloorBlackened.
        while (floor > lastFloorBlackened)
        {
            // We reached a new floor, register as such.
            lastFloorBlackened++;

            // Hint to player that something has happened.
            Device.Vibrate(Parameters.VIBRATION_ON_LOCK_BLOCKS, false);
            foreach (Block block in floors[lastFloorBlackened])
            {
                if (block == null)
                {
                    // Across the floor, there are holes where no block exist.
                    continue;
                }
                block.SetLockedColor(currentLockedColor);
            }
        }
    }

    /// <summary>
    /// Animate the screen by blackening the top floors.
    /// </summary>
    protected override void OnReadyToStart()
    {
        if (endBlacken < 0)
        {
            return;
        }
        blackenAnim.PlayForward();
    }


    #region UNITY_EDITOR
    /// <summary>
    /// Called by UAPage once its UI elements has been refreshed.
    /// </summary>
    public void RebuildTower()
    {
        // Start by updating local variables.
        uaColors = UAPage.i.GetCustomBlocksColors();

        InputField field = UAPage.i.nbOfFloors;
        int temp;
        // A field that fails to parse clears its override flag and restores the default.
        nbOfFloorsUA = int.TryParse(field.text, out temp);
        if (nbOfFloorsUA)
        {
            nbOfFloors = temp;
        }
        else
        {
            nbOfFloors = Mathf.FloorToInt(Parameters.NB_OF_FLOORS);
        }

        field = UAPage.i.nbOfBlocksPerFloors;
        nbOfBlocksPerFloorUA = int.TryParse(field.text, out temp);
        if (nbOfBlocksPerFloorUA)
        {
            nbOfBlocksPerFloor = temp;
        }
        else
        {
            nbOfBlocksPerFloor = Mathf.FloorToInt(Parameters.NB_OF_BLOCK_PER_FLOOR);
        }

        field = UAPage.i.floorHeight;
        float temp2;
        floorHeightUA = float.TryParse(field.text, out temp2);
        if (floorHeightUA)
        {
            floorHeight = temp2;
        }
        else
        {
            floorHeight = Parameters.FLOOR_HEIGHT;
        }

        field = UAPage.i.nbOfFloorsPlayable;
        floorsPlayableUA = int.TryParse(field.text, out temp);
        if (floorsPlayableUA)
        {
            floorsPlayable = temp;
        }
        else
        {
            floorsPlayable = Mathf.FloorToInt(Parameters.TOWER_FLOORS_PLAYABLE);
        }

        if (uaColors == null)
        {
            baseColors = Neuron.GetCurrentLevel().colors;
        }
        else
        {
            // Custom colours use an identity list, so colour indexes address uaColors directly in
            // GetColor.
            baseColors = new int[uaColors.Length];
            for (int i = 0; i < baseColors.Length; i++)
            {
                baseColors[i] = i;
            }
        }

        // Now rebuild the tower given local variables and check color on Shooter.
        BuildTower();
        // Order matters here. BuildTower refreshes colorsLeft before the Shooter redraws, and
        // LockBlocks then pushes the locked colour to the new blocks at once instead of through
        // the animation.
        Shooter.i.ForceChangeColor();
        LockBlocks();
    }

    /// <summary>
    /// Change color to simulate different unlocked blocks colors.
    /// </summary>
    public void UASetLockedBlocksColor(Color color)
    {
        currentLockedColor = color;
        LockBlocks();
    }

    /// <summary>
    /// Reset UI.
    /// </summary>
    public void UAResetLockedBlocksColor()
    {
        currentLockedColor = baseLockedColor;
        LockBlocks();
    }

    /// <summary>
    /// Propagate the value to the blocks.
    /// </summary>
    private void LockBlocks()
    {
        if (lockedBlocksHaveColor)
        {
            foreach (Block[] floor in floors)
            {
                foreach (Block block in floor)
                {
                    if (block != null)
                        block.SetLockedColor(currentLockedColor);
                }
            }
        }
        else
        {
            // We want blocks to still show their colors when locked.
            foreach (Block[] floor in floors)
            {
                foreach (Block block in floor)
                {
                    // Each block gets its own palette colour as its locked colour.
                    if (block != null)
                        block.SetLockedColor(GetColor(block.GetColor()));
                }
            }
        }
    }

    /// <summary>
    /// When lock blocks, they will reveal their true colors progressivelly.
    /// </summary>
    public void UAToggleLockedBlocksHaveColor(bool isTrue)
    {
        lockedBlocksHaveColor = isTrue;
        LockBlocks();
    }

    /// <summary>
    /// Number of curves visible on the wave of the tower.
    /// </summary>
    public void UASetCurveCount(float count)
    {
        // Takes effect at the next build; 0 turns the wave off.
        floorWaveCount = count;
    }

    /// <summary>
    /// Change the layout of the tower by selecting another layout.
    /// </summary>
    public void SetTowerBaseShape(int i)
    {
        baseShape = i;
    }

    /// <summary>
    /// Angular distance between each floor.
    /// </summary>
    public void SetAngleOffset(float o)
    {
        // A fraction of a block's angle, applied at the next build.
        angleOffset = o;
    }
    #endregion


    #region LEVEL_CONFIGURATOR
    /// <summary>
    /// Amplitude of the block wave.
    /// </summary>
    private static float floorWaveAmplitude = 0.05f;

    /// <summary>
    /// Number of curve visible on the wave, 0 for no curve.
    /// </summary>
    private static float floorWaveCount = 0;
    #endregion
}
