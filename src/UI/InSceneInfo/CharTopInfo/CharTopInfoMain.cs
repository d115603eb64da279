/*
 * Static registry mapping a character's root GameObject to its CharTopInfoCanvasStarter, so info
 * can be shown given only the GameObject; requests for objects that are not registered are dropped
 * silently.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.InSceneInfo.CharTopInfo
{
    public class CharTopInfoMain
    {

        public static Dictionary<GameObject, CharTopInfoCanvasStarter> ObjectsList = new Dictionary<GameObject, CharTopInfoCanvasStarter>();

        public static void StartInfo(GameObject go, List<string> icon, List<string> text, bool RandomPos = false, bool Mirror = false)
        {
            if (!ObjectsList.ContainsKey(go))
            {
                return;
            }
            ObjectsList[go].StartInfo(icon, text, RandomPos, Mirror);
        }

    }
}
