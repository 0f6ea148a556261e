/*
 * Toggles fullscreen and sets the label from Screen.fullScreen, read right after the change.
 */
using TMPro;
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
    public TextMeshProUGUI FullscreenText;
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void ToggleFullscreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
        FullscreenText.text = Screen.fullScreen ? "fullscreen: off" : "fullscreen: on";
    }
}
