/// <summary>
/// One shared instance of T, made the first time it is asked for.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new T();
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Makes the instance now, so its constructor has run before it is first used.
    /// </summary>
    public static void instantiate()
    {
        if (s_instance == null)
        {
            s_instance = new T();
        }
    }
}
