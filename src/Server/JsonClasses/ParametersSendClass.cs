/*
 * Serializable pair that bundles a character's Parameters object with a hash string that starts
 * empty, so both serialize together.
 */
using InventorySystem;
using TimelapseSystem;
using UnityEngine;
using ADS;
using System;

namespace Server.JsonClasses
{
    [Serializable]
    public class ParametersSendClass
    {
        public Characters.Parameters.ParametersClass.Parameters param;
        public string hash = string.Empty;
    }
}
