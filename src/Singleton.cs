using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one live object of its name: a second one that wakes while the first lives destroys
/// itself at once. Must be the first component of its object, so that the others never wake.
/// </summary>
public class Singleton : MonoBehaviour
{
    private static Dictionary<string, Singleton> instances = new Dictionary<string, Singleton>();

    void Awake()
    {
        Singleton live;
        // A destroyed holder counts as gone (fake null).
        if (instances.TryGetValue(gameObject.name, out live) && live != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instances[gameObject.name] = this;
    }

    /// <summary>
    /// Gives up the claim at once, so another object of this name may live.
    /// </summary>
    public void Remove()
    {
        instances.Remove(gameObject.name);
    }
}
