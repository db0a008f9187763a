/*
 * Keeps its GameObject alive across scene loads and clears Messenger when that object is disabled.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void OnDisable()
    {
        Messenger.Cleanup();
    }
}
