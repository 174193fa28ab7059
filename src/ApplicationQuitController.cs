/*
 * Quits the application on the first frame the configured key is pressed, unless the enableQuitKey
 * toggle is off.
 */
using UnityEngine;

public class ApplicationQuitController : MonoBehaviour
{
    [Header("Input")]
    [SerializeField]
    private KeyCode quitKey = KeyCode.Escape;

    [Header("Settings")]
    [SerializeField]
    private bool enableQuitKey = true;

    private void Update()
    {
        if (!enableQuitKey)
        {
            return;
        }

        if (!Input.GetKeyDown(quitKey))
        {
            return;
        }

        QuitApplication();
    }

    private void QuitApplication()
    {
        // Application.Quit has no effect in the Editor's play mode.
        Application.Quit();
    }
}
