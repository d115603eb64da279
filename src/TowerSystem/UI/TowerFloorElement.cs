/*
 * Each frame, activates every object in Elements while this transform's world y lies between -500
 * and 2500, and deactivates them outside that band. The first element's active state stands for
 * the whole list, so the loops only run when that state needs to change. The list must hold at
 * least one object, or indexing throws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TowerSystem.UI
{
    public class TowerFloorElement : MonoBehaviour
    {
        #region Параметры
        public Transform ThisTrans;
        public List<GameObject> Elements = new List<GameObject>();
        #endregion

        #region UnityFunction
        void Update()
        {
            // Both bounds are exclusive: a y of exactly -500 or 2500 counts as outside.
            if (ThisTrans.position.y > -500)
            {
                if (ThisTrans.position.y < 2500)
                {
                    if (!Elements[0].activeSelf)
                    {
                        for (int a = 0; a < Elements.Count; a++)
                        {
                            Elements[a].SetActive(true);
                        }
                    }
                }
                else
                {
                    if (Elements[0].activeSelf)
                    {
                        for (int a = 0; a < Elements.Count; a++)
                        {
                            Elements[a].SetActive(false);
                        }
                    }
                }
            }
            else
            {
                if (Elements[0].activeSelf)
                {
                    for (int a = 0; a < Elements.Count; a++)
                    {
                        Elements[a].SetActive(false);
                    }
                }
            }
        }
        #endregion
    }
}
