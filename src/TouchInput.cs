using UnityEngine;

/// <summary>
/// Turns the pointer into touches: press, drag once past a small threshold, release.
/// </summary>
public sealed class TouchInput : Singleton<TouchInput>
{
    /// <summary>
    /// Pixels the pointer must move from the press before it drags.
    /// </summary>
    private const float DRAG_THRESHOLD = 20;

    private Vector2 pressPosition;
    private Vector2 lastPosition;
    private bool pressed;
    private bool dragging;
    /// <summary>
    /// Does the level wait for a tap before it starts?
    /// </summary>
    private bool waitsForTap;

    protected override void OnRefresh(Level level)
    {
        waitsForTap = (int)level > 1;
    }

    protected override void OnReadyToStart()
    {
        waitsForTap = false;
    }

    private void Update()
    {
        Vector2 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            if (waitsForTap)
            {
                // This press starts the level and goes no further.
                waitsForTap = false;
                Controller.TapToStart();
                return;
            }
            pressed = true;
            dragging = false;
            pressPosition = position;
            lastPosition = position;
            Neuron.Tap(position);
        }
        else if (pressed && Input.GetMouseButton(0))
        {
            dragging |= (position - pressPosition).sqrMagnitude > DRAG_THRESHOLD * DRAG_THRESHOLD;
            if (dragging && (position - lastPosition).sqrMagnitude > 0)
            {
                lastPosition = position;
                Neuron.Drag(position);
            }
        }
        else if (pressed && Input.GetMouseButtonUp(0))
        {
            pressed = false;
            Neuron.Release(position);
        }
    }
}
