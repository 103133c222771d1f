/*
 * Button handlers for the menu: load a scene by build index, show or hide the options canvas, or
 * quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public Canvas optionsCanvas;

    public void StartGame(int sceneID)
    {
        SceneManager.LoadScene(sceneID);
    }
    public void OpenOptions()
    {
        optionsCanvas.enabled = true;
    }
    public void CloseOptions()
    {
        optionsCanvas.enabled = false;
    }
    public void QuitGame()
    {
        Application.Quit();
    }
}
