/*
 * Exposes a public method that destroys this component's whole GameObject.
 */
using UnityEngine;

public class destroySelf : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
