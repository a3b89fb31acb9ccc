using UnityEngine;

/// <summary>
/// A behaviour of which the scene holds one. Instance is the T found in the scene, and is found
/// again once that one is destroyed.
/// </summary>
public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}

/// <summary>
/// Says how a UnitySingleton comes to be; nothing here reads it.
/// </summary>
public class UnitySingletonAttribute : System.Attribute
{
    public enum Type
    {
        ExistsInScene
    }

    public UnitySingletonAttribute(Type type, bool persistent)
    {
    }
}
