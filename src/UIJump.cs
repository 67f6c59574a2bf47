/*
 * Button targets that show or hide a given panel object and quit the application.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class UIJump : MonoBehaviour
{
    private int timer;
    private int state;
    bool timerisOn;
    private int targetScene;

    public void OpenUI(GameObject AlertBG)
    {
        AlertBG.SetActive(true);
    }

    public void CloseUI(GameObject AlertBG)
    {
        AlertBG.SetActive(false);
    }

    public void QuitGame()
    {
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }

    void Update()
    {
        
    }
}
