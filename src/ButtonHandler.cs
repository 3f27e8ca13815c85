using UnityEngine;
using UnityEngine.SceneManagement;

/**
 * This class handles the buttons used and what they do.
 */
public class ButtonHandler : MonoBehaviour
{

    GameObject manager;

    // Start is called before the first frame update
    void Start()
    {
        // Kept so returning to the menu can destroy the persistent network manager.
        manager = GameObject.Find("NetManager");
    }

    public void ExitGame()
    {
        Debug.Log("Ended Game");
        Application.Quit();// this has no effect inside the editor.
    }

    public void StartGame()
    {
        SceneManager.LoadScene("AudioOnlyMap");
    }

    public void MainMenu()
    {
        // Destroyed before loading so the start screen does not end up with a second manager.
        Destroy(manager);
        SceneManager.LoadScene("StartScreen");
        
    }
    public void ButtonSound()// play the A triple note sound when clicking a button(set up in its own script for the main menu start and end)
    {
        this.GetComponent<AudioSource>().Play();
    }

}
