/*
 * Button handlers: StartGame loads the next scene in build order, and Quit exits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartMenuAssets : MonoBehaviour
{

    public void StartGame() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
    public void Quit()
    {
        Application.Quit();
    }
}
