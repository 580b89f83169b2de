using System;

namespace AlraNor.Common.Extensions
{
    /// <summary>
    /// String helpers.
    /// </summary>
    internal static class StringExtensions
    {
        public static bool ContainsIgnoreCase(this string text, string value)
        {
            // Ordinal and culture-free. An empty value always gives true; a null text or value
            // throws.
            return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
