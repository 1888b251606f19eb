using UnityEngine;

/// <summary>
/// Single instance made on first use on its own object, or the scene's own, kept across scenes.
/// </summary>
public abstract class Essential<T> : MonoBehaviour where T : Essential<T>
{
    private static T instance;

    public static T i
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
        DontDestroyOnLoad(gameObject);
    }
}
