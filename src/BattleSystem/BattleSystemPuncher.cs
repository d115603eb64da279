using UnityEngine;
using Characters.Parameters;

namespace BattleSystem
{
    public class BattleSystemPuncher
    {
        public class DamageInfoClass
        {
            /// <summary>
            /// In hundredths, like Health; 0 is a miss.
            /// </summary>
            public int Damage = 0;
            public bool TargetDeath = false;
        }

        /// <summary>
        /// One strike. The miss chance grows with the target's share of both Dexterities (equal
        /// Dexterity misses 10 in 100, at most 20); a hit deals 100 per Strength point plus up to
        /// 50 per Luck point, taken from the target's Health.
        /// </summary>
        public static DamageInfoClass Punch(ParametersClass Attacker, ParametersClass Target)
        {
            DamageInfoClass Info = new DamageInfoClass();
            ParametersClass.Parameters A = Attacker.CharParametes;
            ParametersClass.Parameters T = Target.CharParametes;

            int MissChance = 20 * T.Dexterity / Mathf.Max(1, A.Dexterity + T.Dexterity);
            if (Random.Range(0, 100) >= MissChance)
            {
                Info.Damage = 100 * A.Strength + Random.Range(0, 50 * A.Luck + 1);
                T.Health -= Info.Damage;
            }

            Info.TargetDeath = T.Health <= 0;
            return Info;
        }
    }
}
