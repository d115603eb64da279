/*
 * Serializable record of a new character's name, gender and recipe strings, plus a GPlayConnect
 * flag and a GPlayID defaulting to "0".
 */
using Characters.Generator;
using System;
using UnityEngine;

namespace Server.JsonClasses
{
    [Serializable]
    public class CreatCharacterClass
    {
        public string Character_Name;
        public string Character_Gender;
        public string Character_Recipe;
        public bool GPlayConnect;
        public string GPlayID = "0";
    }
}
