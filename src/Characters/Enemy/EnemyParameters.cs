/*
 * Holds an enemy's parameters as a component on its GameObject.
 */
namespace Characters.Enemy
{
    using UnityEngine;
    using Characters.Parameters;

    public class EnemyParameters : MonoBehaviour
    {
        public ParametersClass Parameters = new ParametersClass();
    }
}
