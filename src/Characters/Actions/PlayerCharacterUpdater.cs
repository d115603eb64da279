using UnityEngine;
using Characters.Generator;
using Characters.Generator.Classes;

namespace Characters.Actions
{
    /// <summary>
    /// A hero on the stage. The first one to start while CharactersStorage has no live hero
    /// becomes the local player and wears the saved "Character_Recipe"; arena opponents made
    /// later move like enemies: wait at NormalPoint, then close in to FightingPoint.
    /// </summary>
    public class PlayerCharacterUpdater : MonoBehaviour
    {
        public CharacterState CurrentCharacterState = CharacterState.Idle;
        public PlayerCharacterAnimatorEvents AnimatorEventsScript;

        public Vector3 NormalPoint = new Vector3();
        public Vector3 FightingPoint = new Vector3();
        public float DelayBeforeFight = 1f;
        private float _DelayBeforeFight = 1f;
        Transform ThisTransform;

        private void Start()
        {
            ThisTransform = transform;
            _DelayBeforeFight = DelayBeforeFight;
            // Unset points keep the hero where it stands.
            if (NormalPoint == Vector3.zero)
                NormalPoint = ThisTransform.position;
            if (FightingPoint == Vector3.zero)
                FightingPoint = NormalPoint;

            if (CharactersStorage.Instance == null || CharactersStorage.Instance.LocalPlayerObject != null)
            {
                return;
            }

            CharactersStorage.Instance.LocalPlayerObject = gameObject;

            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Recipe"))
            {
                GeneratorUpdater Body = transform.GetChild(0).GetComponent<GeneratorUpdater>();
                Body.Recipe = JsonUtility.FromJson<RecipeClass>(AppSettings.PlayerPrefsLoader.GetString("Character_Recipe"));
                GeneratorMain.LoadRecipe(Body);
            }
        }

        private void Update()
        {
            if (CurrentCharacterState == CharacterState.Death)
            {
                AnimatorEventsScript.Death();
                return;
            }

            if (_DelayBeforeFight > 0)
            {
                _DelayBeforeFight -= Time.deltaTime;
            }
            if (_DelayBeforeFight <= 0)
            {
                CurrentCharacterState = CharacterState.Fighting;
            }

            Vector3 Target = CurrentCharacterState == CharacterState.Fighting ? FightingPoint : NormalPoint;
            if (Vector3.Distance(ThisTransform.position, Target) > 0.1f)
            {
                ThisTransform.position = Vector3.Lerp(ThisTransform.position, Target, Time.deltaTime * 5f);
            }
        }

        public enum CharacterState
        {
            Idle = 0,
            Fighting = 1,
            Death = 2
        }
    }
}
