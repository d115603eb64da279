/*
 * Static pools track enemy GameObjects in three states: inactive objects grouped by key, active
 * ones grouped by key with their ID, name and parameters, and a flat list of dead ones.
 * RemoveAllFromeScene returns every active and dead object to the inactive pool and hides it so it
 * can be reused. ClearAllEnemyLists destroys every tracked object and empties all three
 * collections.
 */
using System.Collections.Generic;
using UnityEngine;
using Characters.Parameters;
using ResourcesLoader;

namespace Characters.Enemy
{
    public class EnemyMain
    {
        /// <summary>
        /// Inactive objects ready for reuse, grouped by key.
        /// </summary>
        public static Dictionary<string, List<GameObject>> EnemyObjectsPool = new Dictionary<string, List<GameObject>>();
        /// <summary>
        /// Enemies on screen; EnemyUpdater finds its own entry here by object reference and shares
        /// that entry's Parameters.
        /// </summary>
        public static Dictionary<string, List<EnemyInfoClass>> EnemyActiveObjectsPool = new Dictionary<string, List<EnemyInfoClass>>();
        public static List<GameObject> EnemyDeathObjectsPool = new List<GameObject>();

        public class EnemyInfoClass
        {
            public int ID;
            public GameObject Object;
            public string Name;
            public ParametersClass Parameters = new ParametersClass();
        }

        public static void RemoveAllFromeScene()
        {
            // Keys are copied first because entries are removed from the dictionary inside the
            // loop, which would break a direct enumeration.
            List<string> EnemyKeys = new List<string>(EnemyActiveObjectsPool.Keys);
            for(int i = 0; i < EnemyKeys.Count; i++)
            {
                // Walking backwards keeps RemoveAt from shifting items that are still to be
                // visited.
                for (int j = EnemyActiveObjectsPool[EnemyKeys[i]].Count - 1; j >= 0; j--)
                {
                    if (!EnemyObjectsPool.ContainsKey(EnemyKeys[i]))
                    {
                        EnemyObjectsPool.Add(EnemyKeys[i], new List<GameObject>());
                    }

                    EnemyObjectsPool[EnemyKeys[i]].Add(EnemyActiveObjectsPool[EnemyKeys[i]][j].Object);
                    EnemyActiveObjectsPool[EnemyKeys[i]][j].Object.SetActive(false);

                    EnemyActiveObjectsPool[EnemyKeys[i]].RemoveAt(j);
                    // The key is removed once its list empties, which only happens at j == 0, so
                    // the loop ends without reading the removed key again.
                    if(EnemyActiveObjectsPool[EnemyKeys[i]].Count == 0)
                    {
                        EnemyActiveObjectsPool.Remove(EnemyKeys[i]);
                    }
                }
            }

            for (int i = EnemyDeathObjectsPool.Count - 1; i >= 0; i--)
            {
                // Instantiated copies carry a "(Clone)" suffix; removing it files the dead object
                // under the same key as its prefab name.
                string EnemyName = EnemyDeathObjectsPool[i].name.Replace("(Clone)", string.Empty);

                if (!EnemyObjectsPool.ContainsKey(EnemyName))
                {
                    EnemyObjectsPool.Add(EnemyName, new List<GameObject>());
                }
                EnemyObjectsPool[EnemyName].Add(EnemyDeathObjectsPool[i]);
                EnemyDeathObjectsPool[i].SetActive(false);

                EnemyDeathObjectsPool.RemoveAt(i);
            }
        }

        public static void ClearAllEnemyLists()
        {
            foreach (KeyValuePair<string, List<GameObject>> item in EnemyObjectsPool)
            {
                for(int i = 0; i < item.Value.Count; i++)
                {
                    // Unity objects already destroyed elsewhere compare equal to null, so they are
                    // skipped here.
                    if (item.Value[i] != null)
                    {
                        Object.Destroy(item.Value[i]);
                    }
                }
            }
            EnemyObjectsPool.Clear();

            foreach (KeyValuePair<string, List<EnemyInfoClass>> item in EnemyActiveObjectsPool)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    if (item.Value[i].Object != null)
                    {
                        Object.Destroy(item.Value[i].Object);
                    }
                }
            }

            EnemyActiveObjectsPool.Clear();

            foreach (GameObject Item in EnemyDeathObjectsPool)
            {
                if (Item != null)
                {
                    Object.Destroy(Item);
                }
            }
            EnemyDeathObjectsPool.Clear();
        }
    }
}
