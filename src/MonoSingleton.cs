using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T sInstance;

    public static bool HasCreatedInstance
    {
        get { return sInstance != null; }
    }

    public static T instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<T>();
                if (sInstance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    sInstance = go.AddComponent<T>();
                }
            }
            return sInstance;
        }
    }
}
