// Stand-in for the program's hidden string table (Localization.StringTable): the original strings
// are not part of the source, so each id gives a placeholder token "s<id>". Ids that callers use as
// string.Format formats carry one "_{n}" slot per argument, so formatted results stay distinct.

using System.Collections.Generic;

namespace Localization
{
    /// <summary>
    /// The hidden-string accessors. GetString and Get share one id space.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Format ids and their argument counts; every other id has no slot.
        /// </summary>
        private static readonly Dictionary<int, int> FormatSlots = new Dictionary<int, int>
        {
            { 8316, 2 },
            { 18868, 2 },
            { 19336, 1 },
            { 23840, 2 },
            { 26268, 3 },
            { 31194, 3 },
            { 31270, 3 },
            { 31400, 3 },
            { 31482, 1 },
            { 31544, 1 },
            { 31684, 1 },
            { 31772, 1 },
            { 31910, 1 },
        };

        public static string GetString(int id)
        {
            return Token("s" + id, FormatSlots.TryGetValue(id, out int slots) ? slots : 0);
        }

        public static string Get(int id)
        {
            return GetString(id);
        }

        /// <summary>
        /// The token: the name followed by "_{0}", "_{1}", ... for the given number of slots.
        /// </summary>
        internal static string Token(string name, int slots)
        {
            for (int i = 0; i < slots; i++)
            {
                name += "_{" + i + "}";
            }

            return name;
        }
    }
}
