/*
 * Keeps an enemy's attack hitbox 1.5 units up and 1.5 units to the facing side of its enemy
 * sibling; it switches itself off in Start and Enemy.Attack turns it on.
 */
using UnityEngine;

public class EnemyHitbox : MonoBehaviour
{
    public GameObject attachedEnemy;
    Enemy attachedEnemyScript;
    
    void Start()
    {
        attachedEnemy = transform.parent.GetChild(0).gameObject;
        attachedEnemyScript = attachedEnemy.GetComponent<Enemy>();
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Unity's null comparison turns true once the enemy has been destroyed.
        if (attachedEnemy != null)
        {
            if (attachedEnemyScript.isFlipped)
            {
                transform.position = attachedEnemy.transform.position + Vector3.left * 1.5f + Vector3.up * 1.5f;
            }
            else
            {
                transform.position = attachedEnemy.transform.position + Vector3.right * 1.5f + Vector3.up * 1.5f;
            }
        }
    }
}
