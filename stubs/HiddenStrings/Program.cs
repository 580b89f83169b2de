// Stand-in for the program's hidden code-block strings (AlraNor.Program.CodeBlockN): each returns the
// placeholder token "s<block name>"; blocks 1, 4, 5 and 6 are formats with one argument slot.

namespace AlraNor
{
    /// <summary>
    /// Hidden start-up strings: log formats, packet file paths and hashes, log and error texts.
    /// </summary>
    internal static class Program
    {
        public static string CodeBlock1() => Localization.StringTable.Token("sCodeBlock1", 1);

        public static string CodeBlock4() => Localization.StringTable.Token("sCodeBlock4", 1);

        public static string CodeBlock5() => Localization.StringTable.Token("sCodeBlock5", 1);

        public static string CodeBlock6() => Localization.StringTable.Token("sCodeBlock6", 1);

        public static string CodeBlock8() => "sCodeBlock8";

        public static string CodeBlock9() => "sCodeBlock9";

        public static string CodeBlockA() => "sCodeBlockA";

        public static string CodeBlockB() => "sCodeBlockB";

        public static string CodeBlockC() => "sCodeBlockC";

        public static string CodeBlockD() => "sCodeBlockD";

        public static string CodeBlockE() => "sCodeBlockE";

        public static string CodeBlockF() => "sCodeBlockF";

        public static string CodeBlock10() => "sCodeBlock10";

        public static string CodeBlock11() => "sCodeBlock11";

        public static string CodeBlock12() => "sCodeBlock12";

        public static string CodeBlock13() => "sCodeBlock13";
    }
}
