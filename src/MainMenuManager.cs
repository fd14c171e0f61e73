/*
 * Handles main-menu buttons by index. Each UI button calls ButtonAction with its own number, and
 * the panel changes play through the Animator on the first Canvas found at Start.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Button = UnityEngine.UI.Button;

public class MainMenuManager : MonoBehaviour
{
    Animator animator;
    public GameObject credScreen;
    public GameObject optScreen;
    public GameObject eggBut;
    
    void Start()
    {
        animator = FindFirstObjectByType<Canvas>().GetComponent<Animator>();
    }

    void Update()
    {
        
    }

    public void ButtonAction(int i)
    {
        switch (i)
        {
            case 0:
                SceneManager.LoadScene("GameScene");
                break;
            case 1:
                animator.SetTrigger("Options");
                optScreen.SetActive(true);
                credScreen.SetActive(false);
                eggBut.SetActive(false);
                break;
            case 2:
                Application.Quit();
                break;
            // Leaving only fires the animation; the panels keep their current active state.
            case 3:
                animator.SetTrigger("LeaveOptions");
                break;
            // Credits reuse the Options transition but swap which panel is visible, showing
            // credScreen and eggBut instead of the options screen.
            case 4:
                animator.SetTrigger("Options");
                optScreen.SetActive(false);
                credScreen.SetActive(true);
                eggBut.SetActive(true);
                break;
            case 5:
                animator.SetTrigger("egg");
                break;
        }
    }

}
