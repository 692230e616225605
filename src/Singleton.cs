using System;

/// <summary>
/// 普通单例基类
/// The instance is made on first access through the derived class's constructor, which may be
/// private.
/// </summary>
public class Singleton<T> where T : class
{
    private static T instance;
    private static readonly object OBJ = new object();

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                lock (OBJ)
                {
                    if (instance == null)
                    {
                        // nonPublic: true reaches the private constructor that each manager
                        // declares to keep others from calling new.
                        instance = (T)Activator.CreateInstance(typeof(T), true);
                    }
                }
            }
            return instance;
        }
    }
}
