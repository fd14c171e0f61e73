/*
 * KillTheGame spawns 500 copies of burger at this object's position and then quits the
 * application; vid plays the first VideoPlayer found in the scene.
 */
using UnityEngine;
using UnityEngine.Video;

public class closeGame : MonoBehaviour
{
    public GameObject burger;
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    void KillTheGame()
    {
        for (int i = 0; i < 500; i++)
        {
            Instantiate(burger, transform.position, Quaternion.identity);
        }
        
        Application.Quit();
    }

    void vid()
    {
        FindFirstObjectByType<VideoPlayer>().GetComponent<VideoPlayer>().Play();
    }
}
