/*
 * Drives one Spine-animated enemy through idle, run and die states and keeps a half-transparent
 * shadow copy following it. Start finds the skeleton, sets the idle animation, creates the shadow
 * and takes the physics body. After that, each frame Update moves the shadow and calls
 * EnemyUpdate, which switches an idle enemy to running once the camera comes near. SetState picks
 * the looping animation for each state and records the new state; the die state also hides the
 * shadow. The Complete handler removes the enemy and its shadow once the die animation finishes.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class EnemyController : MonoBehaviour {

    /// <summary>
    /// Animation names looked up in the Spine skeleton; objects tagged obstacle use
    /// ENEMY_ANIM_MOTO_RUN for every state instead.
    /// </summary>
    public static readonly string ENEMY_ANIM_IDLE = "idle";
    public static readonly string ENEMY_ANIM_DIE = "die";
    public static readonly string ENEMY_ANIM_RUN = "run";

    public static readonly string ENEMY_ANIM_MOTO_RUN = "animation";

    /// <summary>
    /// Holds the EnemyController whose Awake ran last, so with several enemies in the scene it
    /// refers only to the newest one.
    /// </summary>
    public static EnemyController instance;

    private SkeletonAnimation mainAnim;
    private TrackEntry currentAnimEntry;
    public enum EnemyState
    {
        ENEMY_STATE_IDLE,
        ENEMY_STATE_DIE,
        ENEMY_STATE_RUN
    };

    public float speed;
    public bool isSpawn;

    /// <summary>
    /// Holds an EnemyState value cast to int; -1 means no state has been set yet.
    /// </summary>
    public int enemyState;

    public GameObject shadowRef;
    /// <summary>
    /// Uniform scale and x/y offsets that Update applies to the shadow copy every frame.
    /// </summary>
    public float shadowScale;
    public float shadowX;
    public float shadowY;

    private Rigidbody2D Character;
    private GameObject Shadow;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Starts at -1 so that the idle SetState below is not skipped by the same-state check.
        enemyState = -1;
        mainAnim = GetComponentInChildren<SkeletonAnimation>();
        SetState((int)EnemyState.ENEMY_STATE_IDLE);
        // Every animation that completes on the skeleton reports to OnCompleted, which acts only
        // on the die animation.
        mainAnim.state.Complete += OnCompleted;

        Shadow = Instantiate(shadowRef);
        Shadow.transform.position = transform.position;
        // The shadow keeps its sprite colours and is drawn at half alpha.
        Shadow.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0.5f);
        Character = gameObject.GetComponent<Rigidbody2D>();

    }

    void Update()
    {
        // The shadow sits 0.02 further along z than the enemy and is moved by the configured
        // offsets each frame, so it follows the enemy even while running.
        Shadow.transform.position = new Vector3(transform.position.x + shadowX, transform.position.y + shadowY, transform.position.z+ 0.02f);
        Shadow.transform.localScale = shadowScale*Vector3.one;
        EnemyUpdate();
    }

    public void EnemyUpdate()
    {
        // A dead enemy does nothing more here; it waits for OnCompleted to remove it.
        if (enemyState == (int)EnemyState.ENEMY_STATE_DIE)
        {
            return;
        }
        else if (enemyState == (int)EnemyState.ENEMY_STATE_RUN)
        {
            // Only the horizontal velocity is overwritten, so vertical motion from gravity and
            // collisions stays with the physics body; a speed of 0 leaves the body untouched.
            if (speed != 0)
            {
                Vector2 velocity = Character.velocity;
                velocity.x = speed;
                Character.velocity = velocity;
            }
        }
        else
        {
            float distx = Mathf.Abs(transform.position.x - CameraController.camControl.transform.position.x);
            // Screen.width * 1.1 / 100 treats 100 pixels as one world unit; on a 1920 pixel screen
            // an enemy starts running within 21.12 units of the camera, and only while the
            // game runs normally.
            if (distx <= Screen.width*1.1f/100 && speed!=0 && PlayerController.player.GetGameStatus()==(int)PlayerController.enumgameState.GAME_STATE_NORMAL)
            {
                SetState((int) EnemyState.ENEMY_STATE_RUN);
            }
        }
    }

    void OnCompleted(TrackEntry obj)
    {
        // After the die animation ends the object is deactivated and destroyed with its shadow;
        // the looping die animation set first does not get a chance to play.
        if (obj.animation.Name.Equals(ENEMY_ANIM_DIE))
        {
            currentAnimEntry = mainAnim.state.SetAnimation(0, ENEMY_ANIM_DIE, true);
            gameObject.SetActive(false);
            Destroy(gameObject);
            Destroy(Shadow);
        }
    }

    public void SetState(int state)
    {
        // Asking for the current state again returns at once, so the looping animation is not
        // restarted from its first frame.
        if (enemyState == state)
        {
            return;
        }
        switch (state)
        {
            case (int)EnemyState.ENEMY_STATE_IDLE:
                // Obstacles play the same animation in every state; only the recorded state and,
                // for die, the hidden shadow differ.
                if (!tag.Equals("obstacle"))
                {
                    currentAnimEntry = mainAnim.state.SetAnimation(0, ENEMY_ANIM_IDLE, true);
                }else
                {
                    currentAnimEntry = mainAnim.state.SetAnimation(0, ENEMY_ANIM_MOTO_RUN, true);
                }
                enemyState = (int)EnemyState.ENEMY_STATE_IDLE;
                break;
            case (int)EnemyState.ENEMY_STATE_DIE:
                if (!tag.Equals("obstacle"))
                {
                    currentAnimEntry = mainAnim.state.SetAnimation(0, ENEMY_ANIM_DIE, true);
                }
                else
                {
                    currentAnimEntry = mainAnim.state.SetAnimation(0, ENEMY_ANIM_MOTO_RUN, true);
                }
                enemyState = (int)EnemyState.ENEMY_STATE_DIE;
                // The shadow is hidden here and destroyed later in OnCompleted together with the
                // enemy.
                Shadow.SetActive(false);
                break;
            case (int)EnemyState.ENEMY_STATE_RUN:
                if (!tag.Equals("obstacle"))
                {
                    currentAnimEntry = mainAnim.state.SetAnimation(0, ENEMY_ANIM_RUN, true);
                }
                else
                {
                    currentAnimEntry = mainAnim.state.SetAnimation(0, ENEMY_ANIM_MOTO_RUN, true);
                }
                enemyState = (int)EnemyState.ENEMY_STATE_RUN;
                break;
        }
    }
}
