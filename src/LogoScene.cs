using UnityEngine;

/// <summary>
/// Logo场景;
/// </summary>
public class LogoScene : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {
        // Leaves for the home scene as soon as this component wakes.
        UIManager.OpenHomeScene(1, true, false);
    }
}
