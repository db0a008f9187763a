using UnityEngine;

/// <summary>
/// One live T for the whole game, created on first use on its own object kept across scenes.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T mInstance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a new one is made in its place.
            if (mInstance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                // Awake of T runs inside AddComponent, before mInstance is set.
                mInstance = go.AddComponent<T>();
            }
            return mInstance;
        }
    }

    protected virtual void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }
}
