/*
 * Picks the 1x or 2x tk2d asset set from screen size, then starts loading the next scene while
 * OnGUI stretches the matching background over the screen.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    public Texture2D Background;
    public Texture2D Background2X;
    public string nextScene = "2D";
    private bool _isHighRes;

    private void Awake()
    {
        // Either side reaching 1200 is enough: 1280×720 gets "2x", 1024×768 gets "1x".
        if (Screen.width >= 1200 | Screen.height >= 1200)
        {
            tk2dSystem.CurrentPlatform = "2x";
            _isHighRes = true;
        }
        else
        {
            _isHighRes = false;
            tk2dSystem.CurrentPlatform = "1x";
        }
        RunScene();
    }

    private void RunScene()
    {
        Application.LoadLevel(nextScene);
    }

    void OnGUI()
    {
        if (_isHighRes)
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Background2X);
        }
        else
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Background);
        }
    }
}
