/*
 * Turns a BigInteger's decimal digits into a short label with a thousands suffix and one truncated
 * decimal.
 */
namespace Crusher.Core
{
    /// <summary>
    /// Short money texts for the cost labels: 999 stays 999, 1500 becomes 1.5K, 2000000 becomes 2M.
    /// </summary>
    public static class BigIntegerExtensions
    {
        static readonly string[] suffixes = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

        public static string Compact(this BigInteger value)
        {
            string digits = value.ToString();

            int group = (digits.Length - 1) / 3;
            if (group == 0)
            {
                return digits;
            }
            // Past Dc the suffix stays Dc and the whole part just keeps more digits.
            if (group >= suffixes.Length)
            {
                group = suffixes.Length - 1;
            }

            int whole = digits.Length - group * 3;
            string text = digits.Substring(0, whole);
            // The digit is truncated, not rounded: 12345 gives group 1 and whole 2, so the text 12
            // takes digit 3 and becomes 12.3K; a zero digit there adds nothing.
            if (digits[whole] != '0')
            {
                text += "." + digits[whole];
            }
            return text + suffixes[group];
        }
    }
}
