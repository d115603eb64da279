/*
 * Component on a character body that holds its recipe and caches its instantiated parts by
 * resource path; in Awake it registers itself as the default body for GeneratorMain.
 */
namespace Characters.Generator
{
    using Characters.Generator.Classes;
    using System.Collections.Generic;
    using UnityEngine;
    using Actions;

    public class GeneratorUpdater : MonoBehaviour
    {
        public PlayerCharacterAnimatorEvents AnimatorEvents;
        public RecipeClass Recipe = new RecipeClass();
        public Dictionary<string, GameObject> LoadedElements = new Dictionary<string, GameObject>();

        private void Awake()
        {
            GeneratorMain.LastBody = this;
        }
    }
}
