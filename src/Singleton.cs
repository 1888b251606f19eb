/// <summary>
/// Single scene instance reachable through i, hearing Neuron's broadcasts.
/// </summary>
public abstract class Singleton<T> : Neuron where T : Singleton<T>
{
    public static T i;

    protected virtual void Awake()
    {
        i = (T)this;
        Register(this);
    }
}
