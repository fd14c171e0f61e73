/*
 * Gives the win and death screens a button handler that returns to scene index 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WinDeathSceneManager : MonoBehaviour
{
    public void BackToMenuBtn()
    {
        SceneManager.LoadScene(0);
    }
}
