using System;
using UnityEngine;

/// <summary>
/// The phone's back key, which arrives as Escape: calls onBack when it is set.
/// </summary>
public class BackKey : MonoBehaviour
{
    public static BackKey instance;

    public Action onBack;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && onBack != null)
        {
            onBack();
        }
    }
}
