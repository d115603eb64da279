using System;
using System.Collections.Generic;

namespace Arena.Classes
{
    /// <summary>
    /// Saved as JSON under "Arena_Info": the opponents still to fight and the wins so far.
    /// </summary>
    [Serializable]
    public class ArenaClass
    {
        public List<OpponentClass> OpponentsForFight = new List<OpponentClass>();
        public int Wins = 0;

        [Serializable]
        public class OpponentClass
        {
            public string Name = string.Empty;
            /// <summary>
            /// RecipeClass and ParametersClass.Parameters as JSON.
            /// </summary>
            public string Recipe = string.Empty;
            public string Params = string.Empty;
        }
    }
}
