/*
 * Spawns floating info panels over a character. It registers itself in CharTopInfoMain.ObjectsList
 * under its root GameObject, so other code can reach it through CharTopInfoMain.StartInfo.
 * StartInfo takes a panel from DiasableInfo if one is waiting there; otherwise it instantiates the
 * "CharTopInfo" resource. It fills the panel from parallel icon and text lists, builds the rows,
 * and places the panel under this transform, optionally with a random offset and a mirrored scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InSceneInfo.CharTopInfo
{
    public class CharTopInfoCanvasStarter : MonoBehaviour
    {

        /// <summary>
        /// Pool of inactive panels owned by this starter. Each CharTopInfoUpdater adds itself back
        /// here when it finishes rising.
        /// </summary>
        public List<CharTopInfoUpdater> DiasableInfo = new List<CharTopInfoUpdater>();
        private static Vector3 RandomOffset = Vector3.zero;
        private static Vector3 MirrorScale = new Vector3(-1, 1, 1);

        private void Start()
        {
            // Registration happens in Start, so a CharTopInfoMain.StartInfo call made before this
            // runs is ignored. Dictionary.Add throws for a duplicate key, so each root object can
            // register only one starter.
            CharTopInfoMain.ObjectsList.Add(transform.root.gameObject, this);
        }

        private void OnDestroy()
        {
            CharTopInfoMain.ObjectsList.Remove(transform.root.gameObject);
        }


        public void StartInfo(List<string> icon, List<string> text, bool RandomPos = false, bool Mirror = false)
        {

            GameObject InfoPanel = ResourcesLoader.Loader.Load("CharTopInfo", typeof(GameObject)) as GameObject;

            CharTopInfoUpdater Updater = null;

            if(DiasableInfo.Count>0){
                Updater = DiasableInfo[0];
                DiasableInfo.RemoveAt(0);
            }
            else{
                Updater = Instantiate(InfoPanel, InfoPanel.transform.position, InfoPanel.transform.rotation).GetComponent<CharTopInfoUpdater>();
            }
            Updater.InfoElements.Clear();
            
            // Entries are paired by index, so text needs at least as many items as icon. A null
            // icon path produces a row without an icon.
            for (int i = 0; i < icon.Count; i++)
            {
                CharTopInfoUpdater.Elements Elements = new CharTopInfoUpdater.Elements();
                if (icon[i] == null)
                {
                    Elements.Icon = null;
                }
                else
                {
                    Sprite IconSprite = ResourcesLoader.Loader.Load(icon[i], typeof(Sprite)) as Sprite;
                    Elements.Icon = IconSprite;
                }
                Elements.Text = text[i];

                Updater.InfoElements.Add(Elements);
            }

            Updater.LoadContent();

            // Tells the panel which starter's pool to return to once it finishes rising.
            Updater.CanvasStarter = this;
            Updater.transform.parent = transform;
            // The panel starts at this transform's origin, which is where CharTopInfoUpdater
            // begins its upward move.
            Updater.transform.localPosition = Vector3.zero;
            if (RandomPos)
            {
                RandomOffset = Updater.transform.localPosition;
                // The int overload excludes the upper bound, so x lies in −100..99 and y in
                // −50..49.
                RandomOffset.x = UnityEngine.Random.Range(-100, 100);
                RandomOffset.y = UnityEngine.Random.Range(-50, 50);
                Updater.transform.localPosition = RandomOffset;
            }
            Updater.transform.localRotation = Quaternion.identity;
            if (Mirror)
            {
                // A scale of −1 on x flips the panel horizontally.
                Updater.transform.localScale = MirrorScale;
            }
            else
            {
                Updater.transform.localScale = Vector3.one;
            }
            // Needed because panels taken from the pool were deactivated when they returned.
            Updater.gameObject.SetActive(true);
        }

    }
}
