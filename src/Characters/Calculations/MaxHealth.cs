using Characters.Parameters;

namespace Characters.Calculations
{
    public class MaxHealth
    {
        /// <summary>
        /// Full health in hundredths, as CharactersStorage derives it: Stamina x HealthModify.
        /// </summary>
        public static int Calculate(ParametersClass Parameters)
        {
            return Parameters.CharParametes.Stamina * AppSettings.SettingsGlobal.Instance.HealthModify;
        }
    }
}
