using System;
using System.Globalization;

namespace HelpersScript
{
    public static class NumToText
    {
        private static readonly string[] Suffixes = { "", "K", "M", "B", "T" };

        /// <summary>
        /// Numbers from From upwards are shortened to thousands, millions...: 15300 gives "15.3K"
        /// (truncated, never rounded up). Smaller numbers are written in full.
        /// </summary>
        public static string NumberToTextConversion(long Number, long From = 1000)
        {
            if (Math.Abs(Number) < From)
            {
                return Number.ToString(CultureInfo.InvariantCulture);
            }
            double Value = Number;
            int i = 0;
            while (Math.Abs(Value) >= 1000 && i < Suffixes.Length - 1)
            {
                Value /= 1000;
                i++;
            }
            Value = Math.Truncate(Value * 10) / 10;
            return Value.ToString("0.#", CultureInfo.InvariantCulture) + Suffixes[i];
        }
    }
}
