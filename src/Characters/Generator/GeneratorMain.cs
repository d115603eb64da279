/*
 * Builds, randomizes and displays a character look held in a GeneratorUpdater's Recipe. Each
 * method works on the body passed in or, when none is given, on LastBody. If neither exists, it
 * does nothing or returns "error". RandomGenerate rolls new indices from the GeneratorSettings
 * entry named after the recipe's gender. LoadRecipe hides all child parts, then shows or
 * instantiates the ones the recipe names, and GenerateRecipe serializes the recipe. Callers run
 * them in that order to show and record a new random look.
 */
using UnityEngine;
using ResourcesLoader;

namespace Characters.Generator
{
    public class GeneratorMain
    {
        /// <summary>
        /// Set by each GeneratorUpdater in Awake, so the most recently awakened body is the default
        /// target here.
        /// </summary>
        public static GeneratorUpdater LastBody = null;

        public static string GenerateRecipe(GeneratorUpdater Body = null)
        {
            // The literal "error" is returned when there is no body to read.
            string Json = "error";

            if (Body == null)
            {
                Body = LastBody;
            }
            if(Body == null)
            {
                return Json;
            }

            Json = JsonUtility.ToJson(Body.Recipe);

            return Json;
        }

        public static void RandomGenerate(GeneratorUpdater Body = null)
        {
            if (Body == null)
            {
                Body = LastBody;
            }
            if (Body == null)
            {
                return;
            }

            GeneratorSettings.SettingsClass Settings = null;
            // Settings are matched against the gender enum's name, so an entry must be named
            // exactly Male or Female to be picked.
            for (int i = 0; i < GeneratorSettings.Instance.Settings.Count; i++)
            {
                if (GeneratorSettings.Instance.Settings[i].Name == Body.Recipe.Gender.ToString())
                {
                    Settings = GeneratorSettings.Instance.Settings[i];
                    break;
                }
            }

            // Base
            if (Settings.Skins.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so with 3 skins the roll is
                // 1, 2 or 3, never 0; an empty list leaves the old index in place.
                Body.Recipe.SkinType = UnityEngine.Random.Range(1, Settings.Skins.Count + 1);
            }
            if (Settings.Hairs.Count > 0)
            {
                Body.Recipe.Hairs = UnityEngine.Random.Range(1, Settings.Hairs.Count + 1);
            }

            // Armour
            if(Settings.Armour.Count > 0)
            {
                // Only skin, hair, armour and weapon are rolled; helmet, shoes and gloves keep
                // their current values.
                Body.Recipe.Equipment.Armour = UnityEngine.Random.Range(1, Settings.Armour.Count + 1);
            }
            // Weapon 
            if (Settings.Weapon.Count > 0)
            {
                Body.Recipe.Equipment.Weapon = UnityEngine.Random.Range(1, Settings.Weapon.Count + 1);
            }
        }

        public static void LoadRecipe(GeneratorUpdater Body = null)
        {
            if (Body == null)
            {
                Body = LastBody;
            }
            if (Body == null)
            {
                return;
            }

            Transform ThisTransform = Body.transform;

            // Every child is hidden first, so parts from the previous recipe disappear and only
            // the ones named below are shown again.
            for (int i = 0; i < ThisTransform.childCount; i++)
            {
                ThisTransform.GetChild(i).gameObject.SetActive(false);
            }

            GameObject Root = null;
            string Gender = "Male";

            // The enum is turned into the folder name used in every resource path below.
            if (Body.Recipe.Gender == Classes.RecipeClass.GenderClass.Male)
            {
                Gender = "Male";
            }
            if (Body.Recipe.Gender == Classes.RecipeClass.GenderClass.Female)
            {
                Gender = "Female";
            }

            string ElementToLoad = string.Empty;

            // Body
            {
                // A Female recipe with SkinType 2 gives
                // PixeledCharacters/Female/Bodies/Body_Skin2, and that path is also the key into
                // LoadedElements.
                ElementToLoad = "PixeledCharacters/"+Gender+"/Bodies/Body_Skin" + Body.Recipe.SkinType;

                // A part is instantiated only the first time its path is needed; later it is just
                // reactivated, so switching looks back and forth creates no duplicates.
                if (!Body.LoadedElements.ContainsKey(ElementToLoad))
                {
                    GameObject Temp = Loader.Load(ElementToLoad, typeof(GameObject)) as GameObject;
                    Root = Object.Instantiate(Temp);
                    // Setting parent keeps the world position, so localPosition and localScale are
                    // reset right after to put the part at the body's origin at normal size.
                    Root.transform.parent = Body.transform;
                    Root.transform.localPosition = Vector3.zero;
                    Root.transform.localScale = Vector3.one;
                    Body.LoadedElements.Add(ElementToLoad, Root);
                    // Each new part's Animator is appended to the shared list, one per loaded
                    // part; reactivated parts are already in it.
                    Body.AnimatorEvents.Anim.Add(Root.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[ElementToLoad].SetActive(true);
                }
            }

            // Hairs
            if (Body.Recipe.Equipment.Helmet == 0)
            {
                // Hair is shown only when no helmet is set and its index is not 0.
                if (Body.Recipe.Hairs != 0)
                {
                    ElementToLoad = "PixeledCharacters/" + Gender + "/Hairs/Hair_Style" + Body.Recipe.Hairs;

                    if (!Body.LoadedElements.ContainsKey(ElementToLoad))
                    {
                        GameObject Temp = Loader.Load(ElementToLoad, typeof(GameObject)) as GameObject;
                        // Unlike the body, this part is instantiated with the prefab's position
                        // and rotation; the position is reset below, but the prefab's rotation is
                        // kept as the world rotation.
                        Root = Object.Instantiate(Temp, Temp.transform.position, Temp.transform.rotation);
                        Root.transform.parent = Body.transform;
                        Root.transform.localPosition = Vector3.zero;
                        Root.transform.localScale = Vector3.one;
                        Body.LoadedElements.Add(ElementToLoad, Root);
                        Body.AnimatorEvents.Anim.Add(Root.GetComponent<Animator>());
                    }
                    else
                    {
                        Body.LoadedElements[ElementToLoad].SetActive(true);
                    }
                }
            }

            // Helmet
            if(Body.Recipe.Equipment.Helmet != 0)
            {
                ElementToLoad = "PixeledCharacters/" + Gender + "/Helmet/Helmet" + Body.Recipe.Equipment.Helmet;

                if (!Body.LoadedElements.ContainsKey(ElementToLoad))
                {
                    GameObject Temp = Loader.Load(ElementToLoad, typeof(GameObject)) as GameObject;
                    Root = Object.Instantiate(Temp, Temp.transform.position, Temp.transform.rotation);
                    Root.transform.parent = Body.transform;
                    Root.transform.localPosition = Vector3.zero;
                    Root.transform.localScale = Vector3.one;
                    Body.LoadedElements.Add(ElementToLoad, Root);
                    Body.AnimatorEvents.Anim.Add(Root.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[ElementToLoad].SetActive(true);
                }
            }

            // Armour
            if (Body.Recipe.Equipment.Armour != 0)
            {
                ElementToLoad = "PixeledCharacters/" + Gender + "/Armour/Armour" + Body.Recipe.Equipment.Armour;

                if (!Body.LoadedElements.ContainsKey(ElementToLoad))
                {
                    GameObject Temp = Loader.Load(ElementToLoad, typeof(GameObject)) as GameObject;
                    Root = Object.Instantiate(Temp, Temp.transform.position, Temp.transform.rotation);
                    Root.transform.parent = Body.transform;
                    Root.transform.localPosition = Vector3.zero;
                    Root.transform.localScale = Vector3.one;
                    Body.LoadedElements.Add(ElementToLoad, Root);
                    Body.AnimatorEvents.Anim.Add(Root.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[ElementToLoad].SetActive(true);
                }
            }

            // Shoes
            if (Body.Recipe.Equipment.Shoes != 0)
            {
                // The shoes index selects a prefab from the Shield folder with a Shield prefix.
                ElementToLoad = "PixeledCharacters/" + Gender + "/Shield/Shield" + Body.Recipe.Equipment.Shoes;

                if (!Body.LoadedElements.ContainsKey(ElementToLoad))
                {
                    GameObject Temp = Loader.Load(ElementToLoad, typeof(GameObject)) as GameObject;
                    Root = Object.Instantiate(Temp, Temp.transform.position, Temp.transform.rotation);
                    Root.transform.parent = Body.transform;
                    Root.transform.localPosition = Vector3.zero;
                    Root.transform.localScale = Vector3.one;
                    Body.LoadedElements.Add(ElementToLoad, Root);
                    Body.AnimatorEvents.Anim.Add(Root.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[ElementToLoad].SetActive(true);
                }
            }

            // Weapon
            if (Body.Recipe.Equipment.Weapon != 0)
            {
                // Weapon 5 on a Male recipe loads PixeledCharacters/Male/Weapon/Weapon5.
                ElementToLoad = "PixeledCharacters/" + Gender + "/Weapon/Weapon" + Body.Recipe.Equipment.Weapon;

                if (!Body.LoadedElements.ContainsKey(ElementToLoad))
                {
                    GameObject Temp = Loader.Load(ElementToLoad, typeof(GameObject)) as GameObject;
                    Root = Object.Instantiate(Temp, Temp.transform.position, Temp.transform.rotation);
                    Root.transform.parent = Body.transform;
                    Root.transform.localPosition = Vector3.zero;
                    Root.transform.localScale = Vector3.one;
                    Body.LoadedElements.Add(ElementToLoad, Root);
                    Body.AnimatorEvents.Anim.Add(Root.GetComponent<Animator>());
                }
                else
                {
                    Body.LoadedElements[ElementToLoad].SetActive(true);
                }
            }
        }
    }
}
