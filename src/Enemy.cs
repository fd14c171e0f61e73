/*
 * Drives one enemy. It walks toward the player, switches on a separate hitbox when the player is
 * within reach, and takes damage and knockback from the player's attack box. On destruction it
 * gives the player a stat boost or a heal, depending on the player's eatToGrow mode. Stats come
 * from the EnemyScriptObj asset assigned before Start, and the body and hitbox are expected as
 * children 0 and 1 of a shared parent, which EnemyHitbox also relies on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour
{
    float health, damage, walkSpeed, attackSpeed;
    LayerMask playerMask;
    public bool isFlipped = false;
    Player player;
    Texture2D powerUpSprite;
    public GameObject powerUpObj;

    [Header("Only assign this")] public EnemyScriptObj enemyData;

    bool curAttacking = false;

    [SerializeField] GameObject hitbox;

    bool enemyknockedBack = false;
    float enemyKbTimer;

    [SerializeField] GameObject canvas;

    void Start()
    {
        hitbox = transform.parent.GetChild(1).gameObject;
        player = FindFirstObjectByType<Player>();
        health = enemyData.health;
        damage = enemyData.damage;
        GetComponent<SpriteRenderer>().sprite = enemyData.sprite;
        walkSpeed = enemyData.walkSpeed;
        attackSpeed = enemyData.attackSpeed;
        playerMask = enemyData.playerMask;
        powerUpSprite = enemyData.powerUpSprite;
        
        canvas = GameObject.Find("Canvas");
    }

    void Update()
    {
        // Only the x of the offset is used, so the attack starts once the player is within 5 units
        // sideways and the first masked collider hit is the player.
        RaycastHit2D hit =
            Physics2D.Raycast(transform.position,
                new Vector3((player.gameObject.transform.position - transform.position).x, 0, 0),
                5f, playerMask);

        if (hit.collider != null && hit.collider.gameObject.GetComponent<Player>() != null && curAttacking == false)
        {
            curAttacking = true;
            Debug.Log("hitPlayer");
            StartCoroutine(Attack());
        }

        Vector3 dir = player.gameObject.transform.position - transform.position;

        RaycastHit2D hit2 = Physics2D.Raycast(transform.position, dir, Mathf.Infinity, playerMask);
        if (hit2.collider != null)
        {
            // Closer than 3 units, the step scales with the raw x offset instead of a unit vector;
            // with walkSpeed 3, an offset of 0.5 moves 1.5 units per second, while a distant
            // player draws a steady 3.
            if (dir.magnitude < 3f)
            {
                transform.position += new Vector3(dir.x, 0, 0) * walkSpeed * Time.deltaTime;
            }
            else
            {
                transform.position += new Vector3(dir.x, 0, 0).normalized * walkSpeed * Time.deltaTime;
            }
        }

        // isFlipped follows the sprite's flipX and is read by EnemyHitbox to place the hitbox on
        // the facing side.
        if (dir.x < 0 && isFlipped == false)
        {
            GetComponent<SpriteRenderer>().flipX = true;
            isFlipped = true;
        }
        else if (dir.x > 0 && isFlipped == true)
        {
            GetComponent<SpriteRenderer>().flipX = false;
            isFlipped = false;
        }

        // Destroying the parent takes both children with it; OnDestroy below then grants the
        // reward.
        if (health <= 0)
        {
            Destroy(gameObject.transform.parent.gameObject);
            Destroy(transform.parent.GetChild(1).gameObject);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The hitbox is live for 0.5 seconds, then attackSpeed seconds pass before curAttacking
    /// clears, so a larger attackSpeed means slower attacks; with attackSpeed 1 the enemy swings at
    /// most every 1.5 seconds.
    /// </summary>
    IEnumerator Attack()
    {
        hitbox.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        hitbox.SetActive(false);
        yield return new WaitForSeconds(attackSpeed);
        curAttacking = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The enemyknockedBack guard ignores further hits until the current knockback ends, which
        // also keeps the walkSpeed passed below from being the zero set during knockback.
        if (other.gameObject.CompareTag("PlayerDamageBox") && !enemyknockedBack)
        {
            Debug.Log("EnemyHit");
            health -= player.damage;

            enemyKbTimer = 0;
            enemyknockedBack = true;
            // punch is set only by the player's forward tilt; clearing it here plays the punch
            // sound once for that attack.
            if (player.punch == true)
            {
                AudioManager.instance.PlayAudio(AudioEvent.playPunch, this.gameObject);
                player.punch = false;
            }

            Debug.Log(other.gameObject.name);
            StartCoroutine(enemyKnockback(other, walkSpeed));
        }
    }

    /// <summary>
    /// Stops walking for 0.5 seconds and pushes the body each frame away from the parent of the
    /// damage box, with an upward term. The sum is normalized, so the force stays at 2 while the
    /// horizontal share grows with enemyKbTimer.
    /// </summary>
    IEnumerator enemyKnockback(Collider2D other, float originalWalkSpeed)
    {
        walkSpeed = 0f;
        while (enemyKbTimer < 0.5f)
        {
            GetComponent<Rigidbody2D>().AddForce(
                (((transform.position - other.gameObject.transform.parent.position) *
                  (1 + enemyKbTimer) +
                  (Vector3.up * 2)).normalized * 2f), ForceMode2D.Force);
            enemyKbTimer += Time.deltaTime;

            yield return null;
        }

        enemyknockedBack = false;
        walkSpeed = originalWalkSpeed;
    }


    /// <summary>
    /// In eatToGrow mode it shows a power-up icon at a fixed canvas position and raises the player
    /// stat matching enemyData.type. Otherwise it heals 35, which the Health setter clamps to
    /// maxHealth.
    /// </summary>
    private void OnDestroy()
    {
        if (player.eatToGrow == true)
        {
            GameObject powerUpUi =
                Instantiate(powerUpObj, canvas.transform.position, Quaternion.identity, canvas.transform);
            powerUpUi.transform.localPosition = new Vector3(821, -679, 0);
            powerUpUi.GetComponent<RawImage>().texture = powerUpSprite;
            
            powerUpUi.GetComponent<Animator>().SetTrigger("powerUp");
            
            switch (enemyData.type)
            {
                case EnemyScriptObj.enemyType.Cake:
                    player.moveSpeed += 2;
                    break;
                case EnemyScriptObj.enemyType.EnergyDrink:
                    player.atkSpeed += 0.1f;
                    break;
                case EnemyScriptObj.enemyType.Milk:
                    player.maxHealth += 25f;
                    break;
                case EnemyScriptObj.enemyType.Spinach:
                    player.damage += 5f;
                    break;
                case EnemyScriptObj.enemyType.PlaceHolder:
                    Debug.Log("I died yayyyy :3 :3 :3");
                    break;
            }
        }

        else
        {
            player.Health += 35;
            Debug.Log("You've been healed");
        }
    }
}
