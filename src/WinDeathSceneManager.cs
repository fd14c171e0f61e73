using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

/// <summary>
/// Button handler that returns to build index 0.
/// </summary>
public class WinDeathSceneManager : UnityEngine.MonoBehaviour
{
    public void BackToMenuBtn()
    {
        SceneManager.LoadScene(0);
    }
}
