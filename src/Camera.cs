/*
 * Makes the camera track the player's x while no wave is running, hold still while WaveManager's
 * waveActive flag is set, and ease back to the player once it clears. Update owns the mode switch
 * and CameraAlign does the easing. coroutineActive keeps one easing coroutine at a time, and
 * cameraAligning stays true until the camera's x lands exactly on the player's.
 */
using System.Collections;
using UnityEngine;

public class Camera : MonoBehaviour
{
    [SerializeField] Transform player;

    public bool waveActive;
    bool cameraAligning;

    [SerializeField] float startSpeed;
    float speed;
    float speedIncrease;
    bool cameraSpeedMaxxed;
    
    bool coroutineActive;

    void Update()
    {
        if (waveActive == false && cameraAligning == false)
        {
            transform.position = new Vector3(player.position.x, transform.position.y, transform.position.z);
        }
        else
        {
            cameraAligning = true;
        }

        // Each new alignment restarts from startSpeed with zero acceleration, so speed only climbs
        // on later frames as speedIncrease accumulates deltaTime.
        if (cameraAligning == true && waveActive == false && coroutineActive == false)
        {
            coroutineActive = true;
            cameraSpeedMaxxed = false;
            speed = startSpeed;
            speedIncrease = 0;
            StartCoroutine(CameraAlign());
        }
    }

    IEnumerator CameraAlign()
    {
        while (cameraAligning == true)
        {
            transform.position =Vector3.MoveTowards ( transform.position, new Vector3(player.position.x, transform.position.y, transform.position.z), 0.1f * speed * Time.deltaTime);

            if (speed < speed * 2 && cameraSpeedMaxxed == false)
            {
                speed += speedIncrease;
                speedIncrease += Time.deltaTime;
            }
            else
            {
                cameraSpeedMaxxed = true;
                speed -= Time.deltaTime;
            }


            // MoveTowards returns the target exactly once the remaining distance is within one
            // step, which lets this equality test end the loop.
            if (transform.position == new Vector3(player.position.x, transform.position.y, transform.position.z))
            {
                coroutineActive = false;
                cameraAligning = false;
                yield break;
            }
            
            yield return null;
        }
    }

}
