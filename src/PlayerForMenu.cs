using UnityEngine;

/// <summary>
/// The character shown on the main menu.
/// </summary>
public class PlayerForMenu : MonoBehaviour
{
}
