/*
 * Runs the player character. Input actions feed walking in FixedUpdate and attacks through started
 * callbacks, while Update drains health over time, draws the health bar and shows the UI for the
 * current eatToGrow mode. Every attack passes the same gate of not knocked back, not dead and no
 * attack animation running. Enemy reads damage, punch and eatToGrow, and writes Health and the
 * stats it boosts. At zero health the Death coroutine loads scene 2.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    [SerializeField] InputActionReference moveAction;
    Vector2 moveVector;
    [SerializeField] public float moveSpeed;
    [SerializeField] float gravity;
    [SerializeField] Rigidbody2D rb;
    bool isGrounded;
    [SerializeField] LayerMask whatIsGround;

    [SerializeField] InputActionReference generalAttack;
    [SerializeField] InputActionReference fTiltPC;
    [SerializeField] InputActionReference dTiltPC;
    [SerializeField] InputActionReference uTiltPC;
    [SerializeField] InputActionReference gamepadTilts;
    [SerializeField] float inputTolerance;

    bool playedPlayerWalkingAudio;
    
    public AnimNames animName;
    public Animator animator;
    public SpriteRenderer spriteRenderer;
    float animationTimer;
    bool animationPlaying;
    public float maxHealth;
    /// <summary>
    /// Writes through Health are clamped to 0..maxHealth; writing the health field directly skips
    /// the clamp.
    /// </summary>
    public float Health
    {
        get
        {
            return health;
        }
        set
        {
            health = Mathf.Clamp(value, 0f, maxHealth);
        }
    }
    public float health;
    public float damage;
    public float atkSpeed;

    bool knockedBack;
    float kbTimer;

    [SerializeField] GameObject atkCollider;

    public bool punch;

    public bool eatToGrow;
    [SerializeField] InputActionReference switchMode;

    [SerializeField] float healthDepletionSpeed;

    [SerializeField] GameObject healthBar;
    [SerializeField] Image healthbar;

    [SerializeField] GameObject maintain, powerUpUi;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        
        generalAttack.action.Enable();
        generalAttack.action.started += Attack;
        fTiltPC.action.Enable();
        fTiltPC.action.started += FTiltAction;
        dTiltPC.action.Enable();
        dTiltPC.action.started += DTiltAction;
        uTiltPC.action.Enable();
        uTiltPC.action.started += UTiltAction;
        
        switchMode.action.Enable();
        switchMode.action.started += SwitchMode;
        

        // The attack collider is the first child of the first child, so that hierarchy must stay
        // in place.
        atkCollider = transform.GetChild(0).GetChild(0).gameObject;
    }

    void OnDestroy()
    {
        // The actions outlive the scene, so a destroyed player takes its callbacks back off them.
        generalAttack.action.started -= Attack;
        fTiltPC.action.started -= FTiltAction;
        dTiltPC.action.started -= DTiltAction;
        uTiltPC.action.started -= UTiltAction;
        switchMode.action.started -= SwitchMode;
    }

    void Update()
    {
        if (health <= 0)
        {
            dead = true;
            StartCoroutine(Death());
        }

        // Health drains a fixed amount per second: with healthDepletionSpeed 2, a full bar of 100
        // empties in 50 seconds without any hits. fillAmount is the ratio, so 90 of a Milk-raised
        // maxHealth of 125 shows 0.72.
        healthbar = healthBar.GetComponent<Image>();
        Health -= Time.deltaTime * healthDepletionSpeed;
        healthbar.fillAmount = (Health / maxHealth);
        
        if (eatToGrow == false)
        {
            maintain.SetActive(true);
            powerUpUi.SetActive(false);
        }
        else
        {
            maintain.SetActive(false);
            powerUpUi.SetActive(true);
        }
    }

    private void FixedUpdate()
    {
        // The circle starts 0.5 above the pivot with radius 0.35 and travels 0.35 down, so it
        // reaches 0.2 below the pivot.
        if (Physics2D.CircleCast(transform.position + new Vector3(0, 0.5f, 0), 0.35f, Vector2.down, 0.35f, whatIsGround))
        {
            isGrounded = true;
        }
        else
        {
            isGrounded = false;
        }
        
        MovePlayer();
        
        
        // The tilt methods check animationPlaying themselves, so a held stick starts a new tilt
        // only after each 0.5 second attack ends.
        if (Mathf.Abs(gamepadTilts.action.ReadValue<Vector2>().y) > inputTolerance ||
            Mathf.Abs(gamepadTilts.action.ReadValue<Vector2>().x) > inputTolerance && animationPlaying == false)
        {
            Debug.Log(gamepadTilts.action.ReadValue<Vector2>());
            // Horizontal wins when |x| exceeds |y| of the normalized stick; on a tie or a vertical
            // stick, downward picks DTilt and anything else UTilt.
            if (Mathf.Abs(gamepadTilts.action.ReadValue<Vector2>().normalized.x) - Mathf.Abs(gamepadTilts.action.ReadValue<Vector2>().normalized.y) > 0)
            {
                FTilt();
            }
            else if(gamepadTilts.action.ReadValue<Vector2>().y < 0)
            {
                DTilt();
            }
            else
            {
                UTilt();
            }
        }
    }

    void MovePlayer()
    {
        if (dead == false)
        {
            moveVector = moveAction.action.ReadValue<Vector2>();

            // While there is no input, the stop event is posted every physics step and the flag
            // cleared, so the next movement posts the footstep event once.
            if (moveVector == Vector2.zero)
            {
                AudioManager.instance.PlayAudio(AudioEvent.stopFootstep, gameObject);
                playedPlayerWalkingAudio = false;
            }

            if (playedPlayerWalkingAudio == false && moveVector != Vector2.zero)
            {
                StartCoroutine(PlayFootstepSound());
            }
            
            Vector2 playerMoveVector = new Vector2(moveVector.x, 0) * moveSpeed;
        
            if (animationPlaying == false)
            {
                if (playerMoveVector == Vector2.zero)
                {
                    animator.Play(animName.PLAYER_IDLE);
                }
                else if (moveSpeed != 0)
                {
                    // Facing is the sign of localScale.x, so flipping it mirrors child objects
                    // such as the attack collider as well.
                    if (moveVector.x < 0 && transform.localScale.x > 0)
                    {
                        transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
                    }
                    else if (moveVector.x > 0 && transform.localScale.x < 0)
                    {
                        transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
                    }
            
                    animator.Play(animName.PLAYER_WALK);
                }
            }

            // Airborne frames fall at a constant -gravity instead of accelerating, and setting
            // linearVelocity replaces whatever velocity the body had.
            if (isGrounded == false)
            {
                playerMoveVector.y = -gravity;
            }
        
            rb.linearVelocity = playerMoveVector;
        }

    }

    /// <summary>
    /// Chooses by the stick direction at press time. No input jabs and a clearly horizontal stick
    /// forward-tilts. The up and down checks use &gt;=, so diagonals go vertical: (0.7, 0.7) fails
    /// the strict FTilt test and runs UTilt. Only the first match starts, since later calls find
    /// animationPlaying set.
    /// </summary>
    void Attack(InputAction.CallbackContext context)
    {
        if (moveVector == Vector2.zero)
        {
            Jab();
        }

        if (moveVector.x > 0 && moveVector.x > Mathf.Abs(moveVector.y) || moveVector.x < -Mathf.Abs(moveVector.y) && moveVector.x < 0)
        {
            FTilt();
        }
        
        if (moveVector.y > 0 && moveVector.y >= Mathf.Abs(moveVector.x))
        {
            UTilt();
        }

        if (moveVector.y < 0 && moveVector.y <= -Mathf.Abs(moveVector.x))
        {
            DTilt();
        }
    }
    void FTiltAction(InputAction.CallbackContext context)
    {
        FTilt();
    }

    void UTiltAction(InputAction.CallbackContext context)
    {
        UTilt();
    }

    void DTiltAction(InputAction.CallbackContext context)
    {
        DTilt();
    }

    /// <summary>
    /// Enemy.OnDestroy reads this flag to pick a stat reward or a heal.
    /// </summary>
    void SwitchMode(InputAction.CallbackContext context)
    {
        eatToGrow = !eatToGrow;
        Debug.Log(eatToGrow);
    }

    void Jab()
    {
        if (knockedBack == false && dead == false && animationPlaying == false)
        {
            Debug.Log("jab");
            animationTimer = 0;
            animationPlaying = true;
            AudioManager.instance.PlayAudio(AudioEvent.playMeatyChomp, gameObject);
            StartCoroutine(PlayAttackAnimation(animName.PLAYER_CHOMP));
            
        }
    }

    void FTilt()
    {
        if (knockedBack == false && dead == false && animationPlaying == false)
        {
            Debug.Log("f tilt");
            animationTimer = 0;
            animationPlaying = true;
            // Enemy reads and clears punch on a hit to play the punch sound for this attack.
            punch = true;
            AudioManager.instance.PlayAudio(AudioEvent.playWhoosh, gameObject);
            StartCoroutine(PlayAttackAnimation(animName.PLAYER_JAB));
        }
    }
        
    void UTilt()
    {
        if (knockedBack == false && dead == false && animationPlaying == false)
        {
            Debug.Log("u tilt");
            animationTimer = 0;
            animationPlaying = true;
            AudioManager.instance.PlayAudio(AudioEvent.playBoing, gameObject);
            StartCoroutine(PlayAttackAnimation(animName.PLAYER_HEADBUTT));
        }
    }

    void DTilt()
    {
        if (knockedBack == false && dead == false && animationPlaying == false)
        {
            Debug.Log("d tilt");
            animationTimer = 0;
            animationPlaying = true;
            AudioManager.instance.PlayAudio(AudioEvent.playLick, gameObject);
            StartCoroutine(PlayAttackAnimation(animName.PLAYER_LICK));
        }
    }

    /// <summary>
    /// Replays the state and refreshes the Animator's atkSpeed parameter each frame for 0.5
    /// seconds; the attack lockout lasts that long whatever atkSpeed is.
    /// </summary>
    IEnumerator PlayAttackAnimation(string animation)
    {
        while (animationTimer < 0.5f)
        {
            animator.SetFloat("atkSpeed", atkSpeed);
            animator.Play(animation);
            animationTimer += Time.deltaTime;
            yield return null;
        }
        animationPlaying = false;
    }

    /// <summary>
    /// Posts the footstep event once and marks it played; MovePlayer clears the mark when input
    /// stops.
    /// </summary>
    IEnumerator PlayFootstepSound()
    {
        AudioManager.instance.PlayAudio(AudioEvent.playFootstep, gameObject);
        playedPlayerWalkingAudio = true;
        yield return null;
    }




    void OnTriggerEnter2D(Collider2D other)
    {
        // Damage comes from the enemy's asset rather than its own field, and it lands even
        // mid-attack; only knockback is skipped while an attack animation plays.
        if (other.gameObject.CompareTag("EnemyDamageBox") && knockedBack == false)
        {
            
            Health -= other.gameObject.GetComponent<EnemyHitbox>().attachedEnemy.GetComponent<Enemy>().enemyData.damage;

            if (animationPlaying == false)
            {
                kbTimer = 0;
                knockedBack = true;
                StartCoroutine(knockback(other, moveSpeed));
            }
        }
    }

    /// <summary>
    /// Pushes away from the enemy for 0.5 seconds with force 50. The up term shrinks from 2 to
    /// about 1 while the offset weight grows, so an offset of (1, 0) aims along (0.45, 0.89) at
    /// first and about (0.83, 0.55) near the end. moveSpeed is then restored from the value
    /// captured when knockback began.
    /// </summary>
    IEnumerator knockback(Collider2D other, float originalMoveSpeed)
    {
        moveSpeed = 0f;
        while (kbTimer < 0.5f)
        {
            rb.AddForce(
                (((transform.position - other.gameObject.GetComponent<EnemyHitbox>().attachedEnemy.transform.position) *
                (1 + kbTimer) +
                (Vector3.up * (2 * (1 -kbTimer)))).normalized * 50f), ForceMode2D.Force);
            kbTimer += Time.deltaTime;
            
            yield return null;
        }
        knockedBack = false;
        moveSpeed = originalMoveSpeed;
    }


    /// <summary>
    /// Set in Update once health reaches zero; it blocks movement and every attack.
    /// </summary>
    bool dead;

    /// <summary>
    /// Plays the Death state for 0.5 seconds, then loads the scene at build index 2.
    /// </summary>
    IEnumerator Death()
    {
        float deathAnimTimer = 0f;
        while (deathAnimTimer < 0.5f)
        {
            animator.Play("Death");
            deathAnimTimer += Time.deltaTime;

            yield return null;
        }
        
        
        SceneManager.LoadScene(2);
        
    }
}
