using UnityEngine;

public class QuitOnEscape : MonoBehaviour
{
    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Application.Quit has no effect in the editor or on some platforms.
            Application.Quit();
        }
    }
}
