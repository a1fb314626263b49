/*
 * Drives the runner hero. CharacterUpdate is not a Unity message, so something else must call
 * CharacterInit once and then CharacterUpdate every frame. Each update in the normal state
 * raycasts against the ground layer, adds score over time, moves the Rigidbody2D to the right, and
 * turns taps into a ground jump or an air jump. It pauses the run when the hero reaches HomePosX
 * or drops below y -4. Collision and trigger handlers feed the same fields: a stomp on an enemy
 * bounces and scores, other hits cost a life or end the run, and items and the door change state.
 * gameStatus gates the update and the collision handler, and SetState picks the Spine animation
 * for each character state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine;
using Spine.Unity;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Values are stored in the int field charState and compared by casting, so SetState and
    /// GetcharState pass these numbers around as plain ints.
    /// </summary>
    public enum enumCharState
    {
        /// <summary>
        /// trang thai dung yen
        /// </summary>
        CHARACTER_STATE_IDLE = 0,


        /// <summary>
        /// trang thai dang chay
        /// </summary>
        CHARACTER_STATE_RUN = 1,

        /// <summary>
        /// trang thai khi vao nhan phim undying
        /// </summary>
        CHARACTER_STATE_STUN = 2,

        /// <summary>
        /// trang thai dang nhay lan 1
        /// </summary>
        CHARACTER_STATE_JUMP = 3,

        /// <summary>
        /// Đang nhảy lần thứ 2
        /// </summary>
        CHARACTER_STATE_DOUBLE_JUMP = 4,


        /// <summary>
        /// In SetState this state shows the looping idle animation.
        /// </summary>
        CHARACTER_STATE_FALL = 5,

        /// <summary>
        /// This is the only state SetState re-enters when it is already set, so each pickup starts
        /// a fresh collect clip.
        /// </summary>
        CHARACTER_STATE_COLLECT_ITEM = 6,
    };

    /// <summary>
    /// Stored as an int in gameStatus. PAUSE is the start state set by CharacterInit and also the
    /// state used for both win and loss. COMPLETED and GAMEOVER reload the gameplay scene through
    /// the hold counter.
    /// </summary>
    public enum enumgameState
    {
        GAME_STATE_NORMAL = 0,
        GAME_STATE_PAUSE = 1,
        GAME_STATE_GAMEOVER = 2,
        GAME_STATE_COMPLETED = 3,
    };

    /// <summary>
    /// Awake sets this to the most recent instance, so other scripts can reach the hero directly.
    /// </summary>
    public static PlayerController player;

    /// <summary>
    /// CharacterInit fills this from the speed sheet row for the current level. The run only starts
    /// at this speed after startgameholdtime has counted down.
    /// </summary>
    [HideInInspector]
    public float RunSpeedStart;    
    /// <summary>
    /// Upward force given to AddForce. A ground jump uses it as is, the air jump multiplies it by
    /// 1.3 and an enemy stomp bounce by 1.1.
    /// </summary>
    public float JumpPower;
    /// <summary>
    /// Multiplies the current gravity scale on the air jump. The scale goes back to GravityConst on
    /// landing or after a stomp.
    /// </summary>
    public float GravityScaleEx;
    /// <summary>
    /// Scales horizontal speed only while grounded. CharacterInit resets it to 1.
    /// </summary>
    public float RunSpeedScale;

    /// <summary>
    /// Prefab cloned once into charShadow, which follows the hero and sits where the down ray meets
    /// the ground.
    /// </summary>
    public GameObject shadow;
    public bool is_debug_segment;
    /// <summary>
    /// Receives the hierarchy path of the ground under the hero while the cheat flag is on.
    /// </summary>
    public UnityEngine.UI.Text debug_text;

    /// <summary>
    /// Prefab cloned twice and parented to the hero. One clone plays while grounded, and the other
    /// plays during the first two collect animations.
    /// </summary>
    public ParticleSystem legSmoke;
    /// <summary>
    /// Prefab cloned five times into fireSmokeCurrent.
    /// </summary>
    public GameObject fireSmoke;
    /// <summary>
    /// Pool for stomp effects. A stomp plays the first entry that is not playing, and shows nothing
    /// if all five are busy.
    /// </summary>
    List<ParticleSystem> fireSmokeCurrent;

    /// <summary>
    /// Recomputed every normal frame from the down ray and JumpCount, and read by IsGrounded.
    /// </summary>
    bool isGrounded;
    int gameStatus;

    SkeletonAnimation mainAnim;
    TrackEntry currentAnimEntry;
    Rigidbody2D Character;
    /// <summary>
    /// Holds 0 on the ground and becomes 1 after a ground tap. Every air tap increments it, but
    /// only a value below 2 grants the air jump. A stomp sets it to 1, so one air jump is still
    /// available after the bounce.
    /// </summary>
    int JumpCount;
    /// <summary>
    /// The Rigidbody's gravity scale captured at init. It is restored on landing and on stomps to
    /// undo the air-jump multiplier.
    /// </summary>
    float GravityConst;
    /// <summary>
    /// Frames counted in COMPLETED or GAMEOVER. SetGameState starts it at 60 for both, so the first
    /// update after the change reaches 61 and reloads the scene.
    /// </summary>
    int countHoldFrame;
    GameObject charShadow;

    /// <summary>
    /// RunSpeed is the speed applied this frame. RunSpeedOld is the speed it returns to after a
    /// hold or invulnerability, and each score tick raises it by 0.01.
    /// </summary>
    float RunSpeed;
    float RunSpeedOld;
    /// <summary>
    /// True while any forward ray hits ground. Other code reads it through IsHit.
    /// </summary>
    bool isHitting;
    ParticleSystem legSmokebk = null;

    ParticleSystem legsmokebk1 = null;
    /// <summary>
    /// Last grounded foot position. Both smoke clones are moved here every normal frame, so while
    /// airborne they stay at the takeoff point.
    /// </summary>
    Vector3 legSmokePos;
    Vector3 posRecycle;
    /// <summary>
    /// Time accumulated toward the next score tick. The leftover carries over between ticks.
    /// </summary>
    float secondCount;
    /// <summary>
    /// Seconds of invulnerability left. Entering STUN sets it to DefineTimeUndying, and each normal
    /// frame counts it down.
    /// </summary>
    float timeUndyingActive;
    /// <summary>
    /// Frames left until the next blink flip while invulnerable.
    /// </summary>
    int countEffUndyingActive;
    /// <summary>
    /// Delay before the run starts. CharacterInit sets 0.1 s with RunSpeed at 0, and when the delay
    /// expires RunSpeedStart is applied.
    /// </summary>
    float startgameholdtime;
    float DefineTimeUndying;
    /// <summary>
    /// Finish x position set from outside. Reaching it pauses the run with the win effect, and
    /// HasCameraScroll measures against it.
    /// </summary>
    float HomePosX;
    int charState;
    /// <summary>
    /// Index 0 to 3 of the last random collect or kill clip, so the next pick differs from it. A
    /// value of -1 means nothing has been picked yet.
    /// </summary>
    int animCollectOld;

    /// <summary>
    /// Five forward rays and one down ray, recast every normal frame.
    /// </summary>
    RaycastHit2D rayhitRight;
    RaycastHit2D rayhitRight1;
    RaycastHit2D rayhitRight2;
    RaycastHit2D rayhitRight3;
    RaycastHit2D rayhitRight4;
    RaycastHit2D rayhitBot;
    LayerMask collisionMask;

    /// <summary>
    /// Animation time scale saved by SetPauseGame when pausing and restored on resume.
    /// </summary>
    float _old_animation_time_scale;

    void Awake()
    {
        player = this;
        // Every raycast below uses only the ground layer, so enemies and obstacles affect the hero
        // only through collision callbacks.
        collisionMask = LayerMask.GetMask(new string[1] { "ground" });
    }

    /// <summary>
    /// Must run before CharacterUpdate, the collision handlers or SetPauseGame, because they use
    /// the Rigidbody2D, the animation entry and the smoke clones created here. RunSpeed is first
    /// copied from RunSpeedStart and later zeroed, so the hero stands still until startgameholdtime
    /// expires.
    /// </summary>
    public void CharacterInit()
    {
        Character = GetComponent<Rigidbody2D>();
        isGrounded = true;
        JumpCount = 0;
        GravityConst = Character.gravityScale;
        // The level speed table is indexed by GameManager's current level.
        RunSpeedStart = GameDesign.Instance._FileLevelDesign._SheetLevel_Speed._propertyDetail[GameManager.gameManage.gameLevel].Speed;
        RunSpeed = RunSpeedStart;
        // The hero stays still until something calls SetGameState with GAME_STATE_NORMAL.
        gameStatus = (int)enumgameState.GAME_STATE_PAUSE;
        countHoldFrame = 0;
        RunSpeedScale = 1;
        mainAnim = GetComponentInChildren<SkeletonAnimation>();
        // From here on currentAnimEntry must stay non-null, because SetState and CharacterUpdate
        // read its animation name without checks.
        currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_IDLE, true);
        charShadow = Instantiate(shadow);
        charShadow.transform.position = transform.position;
        charShadow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        isHitting = false;

        fireSmokeCurrent = new List<ParticleSystem>();
        for (int i = 0; i < 5; i++)
        {
            fireSmokeCurrent.Add(Instantiate(fireSmoke).GetComponentInChildren<ParticleSystem>());
        }

        legSmokebk = Instantiate(legSmoke);
        // Parented to the hero, but their world position is still overwritten every frame from
        // legSmokePos.
        legSmokebk.transform.SetParent(transform);
        legsmokebk1 = Instantiate(legSmoke);
        legsmokebk1.transform.SetParent(transform);
        

        legSmokePos = transform.position;
        animCollectOld = -1;
        secondCount = 0;
        timeUndyingActive = 0;
        startgameholdtime = 0.1f;
        RunSpeed = 0;
        RunSpeedOld = 0;
        DefineTimeUndying = 2f;
    }

    /// <summary>
    /// Reacts to a clip reaching its end. Walk or stun return to the idle state, and the
    /// second-jump clip is followed by the jump clip played once. Any collect clip goes back to the
    /// run loop by name without calling SetState, so charState stays COLLECT_ITEM until a later
    /// SetState call changes it.
    /// </summary>
    void OnCompleted(TrackEntry obj)
    {
        if (obj.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_WALK) || obj.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_STUN))
        {
            SetState((int)enumCharState.CHARACTER_STATE_IDLE);
        }
        else if (obj.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_JUMP2))
        {
            currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_JUMP, false);
        }
        else if(obj.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM1) || obj.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM2) || obj.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM3) || obj.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM4))
        {
            currentAnimEntry = mainAnim.state.SetAnimation(0, "run", true);
        }
    }

    /// <summary>
    /// Polls the current entry instead of using a Spine event. A looping entry's AnimationTime
    /// wraps before its end, so only entries set with loop false get here. Such an entry stays at
    /// its end, so OnCompleted runs again every frame until another animation replaces it.
    /// </summary>
    public void UpdateAnim()
    {
        if (currentAnimEntry != null)
        {
            if (currentAnimEntry.AnimationTime >= currentAnimEntry.AnimationEnd)//Animation Is END!
            {
                OnCompleted(currentAnimEntry);
            }
        }
    }

    /// <summary>
    /// Branches on gameStatus. In PAUSE only the animation poll runs, so the hero neither moves nor
    /// reacts to input.
    /// </summary>
    public void CharacterUpdate()
    {
        UpdateAnim();
   
        // Because SetGameState sets countHoldFrame to 60, the scene reloads on the first update
        // after the door is reached.
        if (gameStatus == (int)enumgameState.GAME_STATE_COMPLETED)
        {
            countHoldFrame++;
            if (countHoldFrame >= 60)
            {
                SceneManager.LoadScene(GameDefineConst.GAME_SCENCE_GAMEPLAY);
            }
        }
        else if (gameStatus == (int)enumgameState.GAME_STATE_GAMEOVER)
        {
            countHoldFrame++;
            if (countHoldFrame >= 60)
            {
                SceneManager.LoadScene(GameDefineConst.GAME_SCENCE_GAMEPLAY);
            }

            legSmokebk.Stop(true);
            legsmokebk1.Stop(true);
        }
        else if (gameStatus == (int)enumgameState.GAME_STATE_NORMAL)
        {
            // Passing HomePosX pauses the run and shows the win effect. The rest of this frame
            // still runs because the state was checked above.
            if (transform.position.x >= HomePosX)
            {
                SetGameState((int)enumgameState.GAME_STATE_PAUSE);
                EffectManager.effectManage.SetEffectType((int)EffectManager.enumEffectType.EFFECT_TYPE_YOU_WIN);
            }

            // Forward rays start 0.1 to 0.9 units above the body position and reach 1 unit ahead.
            // A hit by any of them counts as a wall.
            rayhitRight = Physics2D.Raycast(Character.position + Vector2.up * 0.5f, Vector2.right, 1f, collisionMask);
            rayhitRight1 = Physics2D.Raycast(Character.position + Vector2.up * 0.3f, Vector2.right, 1f, collisionMask);
            rayhitRight2 = Physics2D.Raycast(Character.position + Vector2.up * 0.1f, Vector2.right, 1f, collisionMask);
            rayhitRight3 = Physics2D.Raycast(Character.position + Vector2.up * 0.75f, Vector2.right, 1f, collisionMask);
            rayhitRight4 = Physics2D.Raycast(Character.position + Vector2.up * 0.9f, Vector2.right, 1f, collisionMask);
            // The down ray reaches 50 units. Its hit decides grounding, shadow placement and
            // shadow scale.
            rayhitBot = Physics2D.Raycast(Character.position, Vector2.down, 50f, collisionMask);

            // test segment
            if (EX_Function.instance._enable_cheat && rayhitBot.transform != null)
            {
                // Builds a chain such as " - child - parent - root" from the hit object up to the
                // scene root.
                string transform_name = string.Empty;

                Transform t = rayhitBot.transform;
                while(t != null)
                {
                    transform_name = transform_name + " - " + t.name;
                    t = t.parent;
                }

                if (debug_text != null)
                    debug_text.text = transform_name;
            }



            secondCount += Time.deltaTime;
            // If CACHE_SCORE_PER_SEC were 10, a tick would come every 0.1 s. Subtracting the
            // interval instead of zeroing the counter keeps leftover time, so the rate does not
            // drift with frame length.
            float time_score = (1.0f / GameDefineConst.CACHE_SCORE_PER_SEC);
            if (secondCount >= time_score)
            {
                secondCount -= time_score;
                EffectManager.effectManage.AddScore(1, (int)EffectManager.enumScoreTypeCollect.SCORE_COLLECT_TYPE_NORMAL, new Vector3(0f, 0f, 0), 0f);
                // At 10 ticks a second this raises the resume speed by 0.1 each second.
                RunSpeedOld += 0.01f;
            }

            float scaleShadow = 1f;
            if (timeUndyingActive > 0)
            {
                timeUndyingActive += -Time.deltaTime;

                countEffUndyingActive--;
                if (countEffUndyingActive <= 0)
                {
                    // The blink interval lengthens as protection runs out. With 2 s left it is 8
                    // frames, with 1.5 s left it is (20 - 15) + 8 = 13, and with 0.5 s left it
                    // would be 23, which is capped to 15.
                    countEffUndyingActive = (int)(20f - timeUndyingActive * 10) + 8;
                    if (countEffUndyingActive > 15)
                    {
                        countEffUndyingActive = 15;
                    }

                    // Alternates between a solid white tint and a half-transparent red tint on
                    // each flip.
                    if (mainAnim.skeleton.A < 1f)
                    {
                        mainAnim.skeleton.SetColor(Color.white);
                        mainAnim.skeleton.A = 1f;
                    }
                    else
                    {
                        mainAnim.skeleton.SetColor(Color.red);
                        mainAnim.skeleton.A = 0.5f;
                    }
                }
                // Restores the normal look once protection has ended.
                if (timeUndyingActive <= 0)
                {
                    mainAnim.skeleton.SetColor(Color.white);
                    mainAnim.skeleton.A = 1f;
                }
            }
            // While JumpCount is above 0, a positive ground distance means airborne. Landing is
            // seen when the ray hits at distance 0, which Physics2D reports when the ray starts
            // inside a ground collider. With JumpCount 0 the hero counts as grounded even with
            // nothing below, so a tap after walking off a ledge is still a ground jump.
            if ((rayhitBot.distance > 0) && (JumpCount > 0))
            {
                isGrounded = false;
            }
            else if ((rayhitBot.collider != null) || (JumpCount == 0))
            {
                JumpCount = 0;
                Character.gravityScale = GravityConst;
                isGrounded = true;
            }
            else if (rayhitBot.collider == null && JumpCount != 0)
            {
                isGrounded = false;
            }

            if (isGrounded)
            {
                if (!legSmokebk.isPlaying)
                {
                    legSmokebk.Play(true);
                }
                // Feet position: 0.1 units behind the hero and slightly back in z.
                legSmokePos = new Vector3(transform.position.x - 0.1f, transform.position.y, transform.position.z + 0.01f);
            }
            else
            {
                if (legSmokebk.isPlaying)
                {
                    legSmokebk.Stop();
                }
            }

            // The second smoke clone plays only during the first two collect clips.
            if ((currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM2) || currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM1)))
            {
                if (!legsmokebk1.isPlaying)
                {
                    legsmokebk1.Play(true);
                }
            }
            else
            {
                if (legsmokebk1.isPlaying)
                {
                    legsmokebk1.Stop();
                }
            }

            legSmokebk.transform.position = legSmokePos;
            legsmokebk1.transform.position = legSmokePos;


            // Shadow scale is 1 / distance, capped at 1. At 4 units up it is 0.25, and at 0.5
            // units it stays 1. A distance of 0 gives infinity, which the cap also turns into 1.
            // With no ground below, the shadow is parked at y 20.
            if (rayhitBot.collider != null)
            {
                scaleShadow = 1 / rayhitBot.distance;
                if (scaleShadow > 1f)
                {
                    scaleShadow = 1f;
                }
                charShadow.transform.position = new Vector3(transform.position.x, transform.position.y - rayhitBot.distance, transform.position.z + 0.02f);
            }
            else
            {
                charShadow.transform.position = new Vector3(transform.position.x, 20, 0f);
            }
            charShadow.transform.localScale = scaleShadow * Vector3.one;


            // A wall ahead stops horizontal motion only while above ground. The speed code in the
            // else branch is skipped, so RunSpeed keeps its last value.
            if ((rayhitRight.collider != null) || (rayhitRight1.collider != null) || (rayhitRight2.collider != null) || (rayhitRight3.collider != null) || (rayhitRight4.collider != null))
            {
                isHitting = true;
                if (rayhitBot.distance > 0)
                {
                    Character.velocity = new Vector2(0, Character.velocity.y);
                }
            }
            else
            {
                if (startgameholdtime > 0)
                {
                    startgameholdtime += -Time.deltaTime;
                    if (startgameholdtime <= 0)
                    {
                        RunSpeed = RunSpeedStart;
                        RunSpeedOld = RunSpeed;
                    }
                }

                // With DefineTimeUndying at 2, the hero stands still while 1.7 s or more of
                // protection remain, which is the first 0.3 s. After that a STUN state drops to
                // idle and the saved speed resumes.
                if (timeUndyingActive >= DefineTimeUndying * 0.85f)
                {
                    RunSpeed = 0;
                }
                else
                {
                    if (charState == (int)enumCharState.CHARACTER_STATE_STUN)
                    {
                        SetState((int)enumCharState.CHARACTER_STATE_IDLE);
                    }
                    RunSpeed = RunSpeedOld;
                }

                var vel2 = Character.velocity;
                if (isGrounded)
                {
                    // The speed scale applies only on the ground, so a jump keeps the unscaled
                    // speed.
                    vel2.x = RunSpeed * RunSpeedScale;
                }
                else
                {
                    vel2.x = RunSpeed;
                }
                Character.velocity = vel2;
                isHitting = false;

                // A hero left in idle, for example after a stun, starts the run animation again
                // once moving.
                if (charState == (int)enumCharState.CHARACTER_STATE_IDLE)
                {
                    SetState((int)enumCharState.CHARACTER_STATE_RUN);
                }

            }

            // Falling below y -4 pauses the run and shows the lose effect.
            if (Character.position.y <= -4)
            {
                SetGameState((int)enumgameState.GAME_STATE_PAUSE);
                EffectManager.effectManage.SetEffectType((int)EffectManager.enumEffectType.EFFECT_TYPE_YOU_LOSE);

            }
            if (Input.GetMouseButtonDown(0))
            {
                if (isGrounded)
                {
                    JumpCount++;
                    // Zeroing velocity first makes every jump equally high, whatever the fall
                    // speed was.
                    Character.velocity = Vector2.zero;
                    Character.AddForce(Vector2.zero);
                    Character.AddForce(Vector2.up * JumpPower);
                    SetState((int)enumCharState.CHARACTER_STATE_JUMP);
                }
                else
                {
                    // An air tap gives the second jump only while JumpCount is below 2. Every air
                    // tap still increments the count, so further taps do nothing until landing
                    // resets it.
                    if (JumpCount < 2)
                    {
                        Character.velocity = Vector2.zero;
                        Character.AddForce(Vector2.zero);
                        Character.AddForce(Vector2.up * JumpPower * 1.3f);

                        // Raises gravity for the air jump, so the hero falls faster after it.
                        Character.gravityScale = Character.gravityScale * GravityScaleEx;

                        SetState((int)enumCharState.CHARACTER_STATE_DOUBLE_JUMP);
                        // Speeds up the second-jump clip that SetState has just started.
                        currentAnimEntry.TimeScale = 1.6f;
                    }
                    JumpCount++;
                }
            }
        }
    }

    /// <summary>
    /// Acts only in NORMAL and routes by the tag of the other collider.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (gameStatus == (int)enumgameState.GAME_STATE_NORMAL)
        {
            if (collision.collider.tag.Equals("ground") || collision.collider.tag.Equals("groundtrigger"))
            {
                // Landing requests RUN. This changes the state, but the animation is kept while a
                // collect clip is playing.
                SetState((int)enumCharState.CHARACTER_STATE_RUN);
            }
            else if (collision.collider.tag.Equals("obstacle"))
            {
                EnemyController obstacle = collision.collider.gameObject.GetComponent<EnemyController>();
    
                // While invulnerable, the obstacle loses gravity, collider and velocity, so the
                // hero passes through it. Otherwise RemoveLive decides: true gives the same result
                // with a hit sound, and false ends the run.
                if (timeUndyingActive > 0)
                {
                    obstacle.GetComponent<Rigidbody2D>().gravityScale = 0;
                    obstacle.GetComponent<CapsuleCollider2D>().enabled = false;
                    obstacle.transform.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                }
                else if (EffectManager.effectManage.RemoveLive())
                {
                    SoundManager.soundManager.PlaySound(GameDefineConst.SFX_HIT_MONSTER, 0.7f);
                    obstacle.GetComponent<Rigidbody2D>().gravityScale = 0;
                    obstacle.GetComponent<CapsuleCollider2D>().enabled = false;
                    obstacle.transform.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                }
                else
                {
                    SetGameState((int)enumgameState.GAME_STATE_PAUSE);
                    EffectManager.effectManage.SetEffectType((int)EffectManager.enumEffectType.EFFECT_TYPE_YOU_LOSE);
                }
            }
            else if (collision.collider.tag.Equals("Enemy"))
            {
                // Checks each contact point. A point no higher than 0.3 above the hero's pivot and
                // above the enemy's pivot plus half its capsule height is a stomp. For example,
                // with the enemy at y 1 and capsule height 1 the top is 1.5, and a contact at 1.6
                // with the hero at 1.4 qualifies.
                EnemyController enemy = collision.collider.gameObject.GetComponent<EnemyController>();
                bool isSafe = false;
                foreach (ContactPoint2D contactpoints in collision.contacts)
                {
                    if (contactpoints.point.y <= transform.position.y + 0.3f)
                    {
                        if (contactpoints.point.y > (enemy.transform.position.y + enemy.transform.GetComponent<CapsuleCollider2D>().size.y * 0.5f))
                        {

                            // An enemy already dying gives no bounce or score.
                            if (enemy.enemyState != (int)EnemyController.EnemyState.ENEMY_STATE_DIE)
                            {
                                isSafe = true;
                                // Setting JumpCount to 1 and restoring gravity lets the hero make
                                // one air jump after the bounce.
                                JumpCount = 1;
                                Character.velocity = new Vector2(0, 0);
                                Character.gravityScale = GravityConst;
                                Character.AddForce(new Vector2(0, 0));
                                Character.AddForce(Vector2.up * JumpPower * 1.1f);

                                enemy.GetComponent<Rigidbody2D>().gravityScale = 0;
                                enemy.GetComponent<BoxCollider2D>().enabled = false;
                                SetState((int)enumCharState.CHARACTER_STATE_JUMP);
                                SetAnimKillEnemy();
                                SoundManager.soundManager.PlaySound(GameDefineConst.SFX_KILL_MONSTER, 0.7f);
                                Vector3 posSpawnScore = new Vector3(collision.collider.transform.position.x, contactpoints.point.y - 0.5f, -1);
                                EffectManager.effectManage.AddScore((int)GameDefineConst.CACHE_SCORE_OF_MONSTER, (int)EffectManager.enumScoreTypeCollect.SCORE_COLLECT_TYPE_ENEMY, posSpawnScore, 2);
                            }
                            // This runs even for an enemy already dying, and the fire smoke still
                            // plays. The continue skips the side test for this contact point.
                            enemy.SetState((int)EnemyController.EnemyState.ENEMY_STATE_DIE);


                            foreach (ParticleSystem eff in fireSmokeCurrent)
                            {
                                if (!eff.isPlaying)
                                {
                                    eff.Play(true);
                                    eff.transform.position = new Vector3(collision.collider.transform.position.x, collision.collider.transform.position.y, collision.collider.transform.position.z - 0.01f);
                                    break;
                                }
                            }

                            continue;
                        }
                    }

                    // A contact higher than 0.3 above the pivot and behind the hero also counts as
                    // safe, so hits from behind and above do no harm.
                    if (contactpoints.point.y > transform.position.y + 0.3f)
                    {
                        if (contactpoints.point.x < transform.position.x)
                        {
                            isSafe = true;
                        }
                    }
                }
                // A hit with no safe contact is handled like an obstacle. On the last life the
                // hero's own capsule collider is switched off and its shadow is hidden.
                if (!isSafe)
                {
                    if (timeUndyingActive > 0)
                    {
                        enemy.GetComponent<Rigidbody2D>().gravityScale = 0;
                        enemy.GetComponent<CapsuleCollider2D>().enabled = false;
                        enemy.transform.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                    }
                    else if (EffectManager.effectManage.RemoveLive())
                    {
                        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_HIT_MONSTER, 0.7f);
                        enemy.GetComponent<Rigidbody2D>().gravityScale = 0;
                        enemy.GetComponent<CapsuleCollider2D>().enabled = false;
                        enemy.transform.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                    }
                    else if (gameStatus == (int)enumgameState.GAME_STATE_NORMAL)
                    {
                        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_HIT_MONSTER, 0.7f);
                        SetGameState((int)enumgameState.GAME_STATE_PAUSE);
                        EffectManager.effectManage.SetEffectType((int)EffectManager.enumEffectType.EFFECT_TYPE_YOU_LOSE);
                        charShadow.transform.localScale = Vector3.zero;
                        Character.gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs whatever gameStatus is. The door sets COMPLETED, which reloads the scene on the next
    /// update. An item already being thrown is not restarted. A new throw aims at the index
    /// LevelManager reports near the hero.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag.Equals("door"))
        {
            SetGameState((int)enumgameState.GAME_STATE_COMPLETED);
        }
        else if (collision.tag.Equals("Item"))
        {
            ThrowSimulation item = collision.gameObject.GetComponentInChildren<ThrowSimulation>();
            if (item != null)
            {
                if (!item.IsThrowing())
                {
                    int index = LevelManager.lvManager.GetIndexNearChar(transform.position);
                    item.ThrowSimulationStart(index);
                    SetState((int)enumCharState.CHARACTER_STATE_COLLECT_ITEM);
                }
            }
        }
    }

    /// <summary>
    /// A request for the current state is ignored, so the hold counter is not reset. GAMEOVER also
    /// switches to the idle loop.
    /// </summary>
    public void SetGameState(int state)
    {
        if (gameStatus == state)
        {
            return;
        }
        gameStatus = state;
        countHoldFrame = 0;
        switch (gameStatus)
        {
            case (int)enumgameState.GAME_STATE_NORMAL:
                break;
            case (int)enumgameState.GAME_STATE_COMPLETED:
                countHoldFrame = 60;
                break;
            case (int)enumgameState.GAME_STATE_GAMEOVER:
                countHoldFrame = 60;
                currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_IDLE, true);
                break;
            case (int)enumgameState.GAME_STATE_PAUSE:
                break;
        }
    }

    public int GetGameStatus()
    {
        return gameStatus;
    }

    public float GetVelocityY()
    {
        return Character.velocity.y;
    }

    public bool IsGrounded()
    {
        return isGrounded;
    }

    /// <summary>
    /// Returns 0 before the start hold ends and during the early part of invulnerability.
    /// </summary>
    public float GetSpeed()
    {
        return RunSpeed;
    }
    public float GetSpeedStart()
    {
        return RunSpeedStart;
    }

    public bool IsHit()
    {
        return isHitting;
    }

    /// <summary>
    /// True while the hero is more than half the screen width, taken as DEFINE_SCREEN_WIDTH / 200,
    /// plus 6 units short of HomePosX. With a width of 1280 and HomePosX 100, it turns false once x
    /// reaches 100 - 6.4 - 6 = 87.6.
    /// </summary>
    public bool HasCameraScroll()
    {
        if (transform.position.x < (HomePosX - CameraController.camControl.DEFINE_SCREEN_WIDTH / 200f - 6))
        {
            return true;
        }
        return false;
    }

    public void SetHomePosX(float posx)
    {
        HomePosX = posx;
    }

    public float GetHomePosX()
    {
        return HomePosX;
    }

    /// <summary>
    /// Repeated requests for the same state are ignored, except COLLECT_ITEM. charState is updated
    /// before the switch, so IDLE and RUN record the new state even when they return early to keep
    /// a collect clip playing.
    /// </summary>
    public void SetState(int state)
    {
        if (charState == state && charState != (int)enumCharState.CHARACTER_STATE_COLLECT_ITEM)
        {
            return;
        }
        charState = state;
        switch (charState)
        {
            case (int)enumCharState.CHARACTER_STATE_IDLE:
                {
                    if (currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM1) || currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM2) || currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM3) || currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM4))
                    {
                        return;
                    }
                    else
                    {
                        currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_IDLE, true);
                    }
                    break;
                }
            case (int)enumCharState.CHARACTER_STATE_RUN:
                {
                    if (currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM1) || currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM2) || currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM3) || currentAnimEntry.animation.Name.Equals(GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM4))
                    {
                        return;
                    }
                    else
                    {
                        currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_RUN, true);
                    }
                    break;
                }
            case (int)enumCharState.CHARACTER_STATE_STUN:
                // Starts invulnerability: the first blink comes after 8 frames, the full
                // DefineTimeUndying runs, and the current RunSpeed is saved as the speed to
                // resume.
                countEffUndyingActive = 8;
                timeUndyingActive = DefineTimeUndying;
                RunSpeedOld = RunSpeed;
                currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_STUN, true);
                break;
            case (int)enumCharState.CHARACTER_STATE_JUMP:
                {
                    SoundManager.soundManager.PlaySound(GameDefineConst.SFX_JUMP, 0.2f);
                    currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_JUMP, true);
                    break;
                }
            case (int)enumCharState.CHARACTER_STATE_DOUBLE_JUMP:
                {
                    SoundManager.soundManager.PlaySound(GameDefineConst.SFX_JUMP, 0.2f);
                    currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_JUMP2, false);
                    break;
                }
            case (int)enumCharState.CHARACTER_STATE_FALL:
                {
                    currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_IDLE, true);
                    break;
                }
            case (int)enumCharState.CHARACTER_STATE_COLLECT_ITEM:
                {
                    SetAnimCollectItem();
                    break;
                }
        }
    }


    public int GetcharState()
    {
        return charState;
    }

    /// <summary>
    /// Integer Random.Range(2, 4) yields 2 or 3, and it rerolls while the result matches the last
    /// pick, so consecutive kills alternate between the third and fourth collect clips. The index
    /// is shared with collect picks, and the clip plays at double speed.
    /// </summary>
    private void SetAnimKillEnemy()
    {
        int rdanim = UnityEngine.Random.Range(2, 4);
        while (animCollectOld == rdanim)
        {
            rdanim = UnityEngine.Random.Range(2, 4);
        }
        animCollectOld = rdanim;
        if (animCollectOld == 2)
        {
            currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM3, false); 
        }
        else if (animCollectOld == 3)
        {
             currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM4, false);
        }
        currentAnimEntry.timeScale = 2f;
    }

    /// <summary>
    /// Yields 0 or 1, never the same as the previous pick, so back-to-back pickups alternate
    /// between the first two collect clips.
    /// </summary>
    private void SetAnimCollectItem()
    {
        int rdanim = UnityEngine.Random.Range(0, 2);
        while (animCollectOld == rdanim)
        {
            rdanim = UnityEngine.Random.Range(0, 2);
        }
        animCollectOld = rdanim;
        if (animCollectOld == 0)
        {
            currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM1, false);
        }
        else if (animCollectOld == 1) {
            currentAnimEntry = mainAnim.state.SetAnimation(0, GameDefineConst.CHARACTER_ANIM_COLLECT_ITEM2, false);
        }
        currentAnimEntry.timeScale = 2f;
    }

    /// <summary>
    /// Acts only in NORMAL and returns whether it did anything. Pausing freezes the current clip
    /// with time scale 0 and stops both smoke clones. Resuming restores the saved scale and
    /// restarts both clones.
    /// </summary>
    public bool SetPauseGame(bool isPause)
    {
        if(gameStatus ==  (int)enumgameState.GAME_STATE_NORMAL)
        {
            if (isPause)
            {
                _old_animation_time_scale = currentAnimEntry.TimeScale;
                currentAnimEntry.TimeScale = 0;
                legSmokebk.Stop(true);
                legsmokebk1.Stop(true);
            }
            else
            {
                currentAnimEntry.TimeScale = _old_animation_time_scale;
                legSmokebk.Play();
                legsmokebk1.Play();
            }
            return true;
        }
        return false;
    }
}
