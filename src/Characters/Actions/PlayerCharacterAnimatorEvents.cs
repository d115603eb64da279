using System.Collections.Generic;
using UnityEngine;

namespace Characters.Actions
{
    /// <summary>
    /// Drives every animator of a character (one per body part) through the bools Run, Punch,
    /// Death and Escape.
    /// </summary>
    public class PlayerCharacterAnimatorEvents : MonoBehaviour
    {
        public List<Animator> Anim = new List<Animator>();

        public void Reset()
        {
            SetPose(false, false, false, false);
        }

        /// <summary>
        /// A speed of 0 stands still.
        /// </summary>
        public void Run(float Speed = 1f)
        {
            SetPose(Speed > 0f, false, false, false);
        }

        public void Punch(int Number = 1)
        {
            SetPose(false, Number > 0, false, false);
        }

        public void Death()
        {
            SetPose(false, false, true, false);
        }

        public void Escape()
        {
            SetPose(true, false, false, true);
        }

        private void SetPose(bool Run, bool Punch, bool Death, bool Escape)
        {
            for (int i = 0; i < Anim.Count; i++)
            {
                if (Anim[i] == null)
                {
                    continue;
                }
                Anim[i].SetBool("Run", Run);
                Anim[i].SetBool("Punch", Punch);
                Anim[i].SetBool("Death", Death);
                Anim[i].SetBool("Escape", Escape);
            }
        }
    }
}
