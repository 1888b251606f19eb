using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled object: Get hands out a killed instance, or instantiates the prefab Resources holds under the type's name.
/// </summary>
public abstract class Recyclable<T> : MonoBehaviour where T : Recyclable<T>
{
    /// <summary>
    /// Killed instances waiting to be handed out again.
    /// </summary>
    private static readonly Stack<T> pool = new Stack<T>();
    /// <summary>
    /// Is this instance in the pool?
    /// </summary>
    private bool pooled;

    public static T Get()
    {
        // Instances of an unloaded scene are gone.
        while (pool.Count > 0 && pool.Peek() == null)
        {
            pool.Pop();
        }
        if (pool.Count == 0)
        {
            T prefab = Resources.Load<T>(typeof(T).Name);
            for (int n = prefab.GetCacheCount(); n > 0; n--)
            {
                Instantiate(prefab).Kill();
            }
        }
        T item = pool.Pop();
        item.pooled = false;
        item.OnEnabled();
        return item;
    }

    /// <summary>
    /// Return to the pool; killing a pooled instance does nothing.
    /// </summary>
    public void Kill()
    {
        if (pooled)
        {
            return;
        }
        pooled = true;
        OnDisabled();
        pool.Push((T)this);
    }

    protected virtual void Awake() { }
    protected abstract void OnEnabled();
    protected abstract void OnDisabled();
    /// <summary>
    /// Instances made at a time when the pool is empty.
    /// </summary>
    protected abstract int GetCacheCount();
}
