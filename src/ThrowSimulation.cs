/*
 * Moves a thrown piece of trash from this object toward a recycling target, or, for swinging
 * trash, spins it and drops it below the screen. ThrowSimulationStart must be called first: it
 * gets the target from LevelManager, lifts it by 0.75, and starts SimulateProjectile. Start picks
 * the mode by matching the projectile's name against four cloned prefab names. Both paths award
 * score through EffectManager and end by destroying this object, and throwSim refers to the most
 * recently awakened instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThrowSimulation : MonoBehaviour
{
    private bool isthrowing;
    public static ThrowSimulation throwSim;
    public Transform Projectile;
    private Vector3 Target;
    private int recycleIndexTarget;
    private bool isSwing;

    void Awake()
    {
        throwSim = this;
        isthrowing = false;
    }

    private void Start()
    {
        isSwing = false;
        // The match depends on the "(Clone)" suffix that Unity adds to instantiated objects.
        if (Projectile.gameObject.name.Equals("trashSwing1(Clone)") || Projectile.gameObject.name.Equals("trashSwing2(Clone)")
                || Projectile.gameObject.name.Equals("trashSwing3(Clone)") || Projectile.gameObject.name.Equals("trashSwing4(Clone)"))
        {
            isSwing = true;
        }
    }

    public void ThrowSimulationStart(int index)
    {
        recycleIndexTarget = index;
        Target = LevelManager.lvManager.GetRecyclePos(recycleIndexTarget);
        Target.y += 0.75F;
        StartCoroutine(SimulateProjectile());
        // Once set here, the flag stays true for the rest of this object's life.
        isthrowing = true;
    }

    IEnumerator SimulateProjectile()
    {
            if (isSwing == true)
            {

                float startY = Projectile.transform.position.y;
                EffectManager.effectManage.AddScore((int)GameDefineConst.CACHE_SCORE_OF_TRASH, (int)EffectManager.enumScoreTypeCollect.SCORE_COLLECT_TYPE_TRASH, Projectile.transform.position, 2);
                // Calculate distance to target
                float destY = -(Screen.height/100F);
                float Duration = (startY - destY) / 10;
                // 1350 degrees is 3.75 turns, with the direction picked at random.
                float angle = UnityEngine.Random.Range(0, 2) == 0 ? -1350 : 1350;
                SoundManager.soundManager.PlaySound(GameDefineConst.SFX_KILL_MONSTER, 0.7F);
                LeanTween.rotateZ(Projectile.gameObject, angle, Duration * 6F).setEaseOutQuint();
                // The object is destroyed when the fall completes, which is earlier than the
                // six-times-longer rotation tween would finish.
                LeanTween.moveLocalY(Projectile.gameObject, destY, Duration).setEaseInOutQuad().setOnComplete(x =>
                {
                    Destroy(this.transform.gameObject);
                });
            }
            else
            {
                //play sound ném rác
                SoundManager.soundManager.PlaySound(GameDefineConst.SFX_THROWING_TRASH, 1F);

                Vector3 Pstart = transform.position;
                Vector3 Ptarget = Target;
                float disx = Ptarget.x - Pstart.x;
                // Sets the curve's control point. Its height is the higher end plus 5 to 7 plus a
                // quarter of the horizontal distance. Its x lies 0.5 to 0.8 of the way toward the
                // target, since the int Range gives 5 to 8.
                float Prady = Mathf.Max(Pstart.y, Ptarget.y) + UnityEngine.Random.Range(5, 8) + (disx / 4);
                float Pradx = Pstart.x + UnityEngine.Random.Range(5, 9) * (disx / 10);
                Vector3 Prad = new Vector3(Pradx, Prady, 0);
                Vector3 myPoint = Pstart;
                float timet = 0.0f;
                float deltatime = 0.028F;
                float rotatesps = 12F;
                bool effactive = false;
                // Traces a quadratic Bézier curve from Pstart through the pull of Prad to Ptarget.
                // The step starts at 0.028 and shrinks by 1% each frame, or by 5% once t reaches
                // 0.8, so the trash slows as it lands. The spin speed also decays by 10% per frame
                // in that last stretch.
                while (timet <= 1)
                {
                    timet = timet + deltatime;
                    myPoint.x = (1 - timet) * (1 - timet) * Pstart.x + 2 * (1 - timet) * timet * Prad.x + timet * timet * Ptarget.x;
                    myPoint.y = (1 - timet) * (1 - timet) * Pstart.y + 2 * (1 - timet) * timet * Prad.y + timet * timet * Ptarget.y;
                    Projectile.transform.position = myPoint;
                    Projectile.transform.Rotate(Vector3.back * rotatesps);
                    // The collect effect at the recycling target fires once, shortly before the
                    // trash arrives.
                    if (timet >= 0.9F && !effactive)
                    {
                        effactive = true;
                        LevelManager.lvManager.SetActiveCollectTrash(recycleIndexTarget);
                    }

                    if (timet >= 0.8)
                    {
                        deltatime = deltatime * 0.95F;
                        rotatesps = rotatesps * 0.9F;
                    }
                    else
                    {
                        deltatime = deltatime * 0.99F;
                    }
                    yield return null; // wait for next frame
                }

                // The score pops up half a unit below the final position.
                EffectManager.effectManage.AddScore((int)GameDefineConst.CACHE_SCORE_OF_TRASH, (int)EffectManager.enumScoreTypeCollect.SCORE_COLLECT_TYPE_TRASH, Projectile.transform.position- Vector3.up*0.5F, 2);
                Destroy(this.transform.gameObject);
            }
    }

    public bool IsThrowing()
    {
        return isthrowing;
    }
}
