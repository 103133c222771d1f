/*
 * Toggles pause with pauseKey by setting Time.timeScale to 0 or 1 and showing or hiding the pause
 * canvas. isPaused records which state is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    public Canvas pauseCanvas;
    public KeyCode pauseKey;

    public bool isPaused;
    // Start is called before the first frame update
    void Start()
    {
        // Reset on scene start because timeScale persists across scene loads, so leaving while
        // paused would otherwise keep time stopped.
        Time.timeScale = 1;
        pauseCanvas.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(pauseKey))
        {
            if (isPaused)
                ResumeGame();
            else
                PauseGame();
        }
    }

    public void PauseGame()
    {
        Time.timeScale = 0f;
        pauseCanvas.enabled = true;
        isPaused = true;
    }
    public void ResumeGame()
    {
        Time.timeScale = 1f;
        pauseCanvas.enabled = false;
        isPaused = false;
    }
    public void GoToMainMenu(int sceneIndex)
    {
        SceneManager.LoadScene(sceneIndex);
    }
}
