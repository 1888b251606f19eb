using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Message hub of the game: every live receiver hears each broadcast, in ascending priority.
/// </summary>
public abstract class Neuron : MonoBehaviour
{
    /// <summary>
    /// Receivers sorted by priority, equal ones in registration order.
    /// </summary>
    private static readonly List<Neuron> receivers = new List<Neuron>();
    /// <summary>
    /// Level last refreshed.
    /// </summary>
    private static Level currentLevel;
    /// <summary>
    /// True between LevelStarted and LevelEnded.
    /// </summary>
    private static bool playing;

    /// <summary>
    /// Add a receiver at its place in the priority order.
    /// </summary>
    protected static void Register(Neuron receiver)
    {
        int index = receivers.FindIndex(r => r.GetPriority() > receiver.GetPriority());
        receivers.Insert(index < 0 ? receivers.Count : index, receiver);
    }

    /// <summary>
    /// Deliver a message to every live receiver; destroyed ones are dropped.
    /// </summary>
    private static void Broadcast(System.Action<Neuron> message)
    {
        receivers.RemoveAll(r => r == null);
        foreach (Neuron receiver in receivers.ToArray())
        {
            if (receiver != null)
            {
                message(receiver);
            }
        }
    }

    /// <summary>
    /// Lower priorities hear broadcasts first.
    /// </summary>
    public virtual int GetPriority()
    {
        return 0;
    }

    /// <summary>
    /// The scene has loaded: let the receivers start the game.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Initialize()
    {
        Broadcast(r => r.OnInitialize());
    }

    public static void Refresh(Level level)
    {
        currentLevel = level;
        Broadcast(r => r.OnRefresh(level));
    }

    public static void ReadyToStart()
    {
        Broadcast(r => r.OnReadyToStart());
    }

    public static void LevelStarted()
    {
        playing = true;
        Broadcast(r => r.OnLevelStarted());
    }

    public static void LevelEnded(bool win)
    {
        playing = false;
        currentLevel.success = win;
        Broadcast(r => r.OnLevelEnded(win));
    }

    public static void BallShot(Vector3 destination, Block target)
    {
        Broadcast(r => r.OnBallShot(destination, target));
    }

    public static void ColorSelected(Color color)
    {
        Broadcast(r => r.OnColorSelected(color));
    }

    public static void Tap(Vector2 pointerPosition)
    {
        Broadcast(r => r.OnTap(pointerPosition));
    }

    public static void Drag(Vector2 pointerPosition)
    {
        Broadcast(r => r.OnDrag(pointerPosition));
    }

    public static void Release(Vector2 pointerPosition)
    {
        Broadcast(r => r.OnRelease(pointerPosition));
    }

    public static void Purchased(string productID)
    {
        Broadcast(r => r.OnPurchased(productID));
    }

    public static Level GetCurrentLevel()
    {
        return currentLevel;
    }

    public static bool IsPlaying()
    {
        return playing;
    }

    protected virtual void OnInitialize() { }
    protected virtual void OnRefresh(Level level) { }
    protected virtual void OnReadyToStart() { }
    protected virtual void OnLevelStarted() { }
    protected virtual void OnLevelEnded(bool win) { }
    protected virtual void OnBallShot(Vector3 destination, Block target) { }
    protected virtual void OnColorSelected(Color color) { }
    protected virtual void OnTap(Vector2 pointerPosition) { }
    protected virtual void OnDrag(Vector2 pointerPosition) { }
    protected virtual void OnRelease(Vector2 pointerPosition) { }
    protected virtual void OnPurchased(string productID) { }
}
