/*
 * Button handlers: Restart reloads the active scene by its build index, and Quit exits the
 * application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverMenuAssets : MonoBehaviour
{
    public void Restart() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void Quit()
    {
        Application.Quit();
    }
}
