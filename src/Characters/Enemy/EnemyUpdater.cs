/*
 * Drives one enemy's state each frame. It waits out a delay, then slides from its normal point
 * toward its fighting point, and it switches to the death or escape animation when those states
 * apply. On enable it resets the state and delay and links its parameters to the matching entry in
 * EnemyMain's active pool, so health changes made through that entry are seen here. Death follows
 * from health at or below zero, while Update never sets Escape itself.
 */
using UnityEngine;
using GlobalObjects;
using Characters.Actions;

namespace Characters.Enemy
{
    public class EnemyUpdater : MonoBehaviour
    {
        public CharacterState CurrentCharacterState = CharacterState.Idle;
        public PlayerCharacterAnimatorEvents AnimatorEventsScript;
        public EnemyParameters EnemyParams;

        public string EnemyKey = string.Empty;
        public Vector3 NormalPoint = new Vector3();
        public Vector3 FightingPoint = new Vector3();
        public float DelayBeforeFight = 1f;
        /// <summary>
        /// Countdown copy of DelayBeforeFight, reset on each enable so a reused enemy waits again.
        /// </summary>
        private float _DelayBeforeFight = 1f;
        Transform ThisTransform;
        string PoolKey;

        private void Start()
        {
            ThisTransform = this.transform;
        }

        private void OnEnable()
        {
            CurrentCharacterState = CharacterState.Idle;
            _DelayBeforeFight = DelayBeforeFight;

            // The key is computed once per object, so later enables of a pooled object skip the
            // string work.
            if(PoolKey == null)
            {
                PoolKey = gameObject.name.Replace("(Clone)", string.Empty);
            }
            if(EnemyMain.EnemyActiveObjectsPool.ContainsKey(PoolKey))
            {
                for(int i = 0; i < EnemyMain.EnemyActiveObjectsPool[PoolKey].Count; i++)
                {
                    if(EnemyMain.EnemyActiveObjectsPool[PoolKey][i].Object == gameObject)
                    {
                        // Shares the pool entry's Parameters object rather than copying it; if no
                        // entry matches, the previous parameters stay.
                        EnemyParams.Parameters = EnemyMain.EnemyActiveObjectsPool[PoolKey][i].Parameters;
                        break;
                    }
                }
            }
        }

        private void Update()
        {
            if(EnemyParams.Parameters.CharParametes.Health <= 0)
            {
                // Checking the flag on the first animator keeps Death() from being called again
                // once that flag is set.
                if(!AnimatorEventsScript.Anim[0].GetBool("Death"))
                {
                    AnimatorEventsScript.Death();
                }

                if(CurrentCharacterState != CharacterState.Death)
                {
                    CurrentCharacterState = CharacterState.Death;
                }
                
                return;
            }

            // A Death state while health is above zero still plays death and skips all movement.
            if(CurrentCharacterState == CharacterState.Death)
            {
                if(!AnimatorEventsScript.Anim[0].GetBool("Death"))
                {
                    AnimatorEventsScript.Death();
                }
                return;
            }

            if (CurrentCharacterState == CharacterState.Escape)
            {
                if (!AnimatorEventsScript.Anim[0].GetBool("Escape"))
                {
                    AnimatorEventsScript.Escape();
                }
                return;
            }

            // With DelayBeforeFight at 1 and 60 frames per second, about 60 frames pass in Idle
            // before the state becomes Fighting; Update never returns it to Idle, only OnEnable
            // does.
            if (_DelayBeforeFight > 0)
            {
                _DelayBeforeFight -= Time.deltaTime;
            }

            if (_DelayBeforeFight <= 0)
            {
                CurrentCharacterState = CharacterState.Fighting;
            }

            if (CurrentCharacterState == CharacterState.Idle)
            {
                MoveToNormalPoint();
            }

            if(CurrentCharacterState == CharacterState.Fighting)
            {
                MoveToFightingPoint();
            }
        }

        private void MoveToNormalPoint()
        {
            // Lerp covers 5 × deltaTime of the remaining distance per frame, about 8% at 60 fps,
            // so the approach slows near the target and stops within 0.1 units.
            if (Vector3.Distance(ThisTransform.position, NormalPoint) > 0.1f)
            {
                ThisTransform.position = Vector3.Lerp(ThisTransform.position, NormalPoint, Time.deltaTime * 5f);
            }
        }

        private void MoveToFightingPoint()
        {
            if (Vector3.Distance(ThisTransform.position, FightingPoint) > 0.1f)
            {
                ThisTransform.position = Vector3.Lerp(ThisTransform.position, FightingPoint, Time.deltaTime * 5f);
            }
        }

        public enum CharacterState
        {
            Idle = 0,
            Fighting = 1,
            Death = 2,
            Escape = 3
        }
    }
}
