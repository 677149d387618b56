/*
 * Turns a shell prompt into a pattern description. The static constructor joins two prompt forms
 * into one regex anchored at the end of input: text, @, host, then ':' or a space, a VAR part, and
 * a closing $, # or > with an optional space. DescribePattern returns "regex:" plus the escaped
 * text around VAR joined by ".*". When nothing matches, it returns "string:" plus the prompt.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace AlsaVia.TerminalEmulation
{

    internal static class PromptParser
    {

        #region Static Methods

        /// <summary> 
        /// Regex(es) for prompt checking.                    
        /// </summary>
        private static readonly Regex promptRegex;

        /// <summary>
        /// Wraps each pattern in its own group, joins them with | and anchors the alternation at
        /// the end of input; ["a", "b"] becomes "((a)|(b))$".
        /// </summary>
        private static string BuildPattern(List<string> patterns)
        {
            var scriptable = new StringBuilder();
            for (var num = 0; num < patterns.Count; num++)
            {
                if (num > 0)
                {
                    scriptable.Append('|');
                }
                scriptable.Append(string.Format("({0})", patterns[num]));
            }
            return string.Format("({0})$", scriptable.ToString());
        }

        #endregion

        #region Constructors

        // constructors

        static PromptParser()
        {
            var list = new List<string>
            {
                "[^@]+@[^:]+:(?<VAR>.*)[$#>] ?",
                @"[^@]+@[^ ]+\ (?<VAR>.*)[$#>] ?"
            };
            promptRegex = new Regex(BuildPattern(list));
        }

        #endregion

        #region Public methods

        // public methods

        public static string DescribePattern(string prompt)
        {
            string str;
            var match = promptRegex.Match(prompt);
            var group = match.Groups["VAR"];
            if (match.Success && group.Success)
            {
                // For "user@host:~/src$ ", VAR captures "~/src", so the prefix is "user@host:" and
                // the suffix "$ ". Escaped, they give regex:user@host:.*\$ followed by an escaped
                // space. Any text before the match also lands in the prefix.
                var str2 = prompt.Substring(0, group.Index);
                var str3 = prompt.Substring(group.Index + group.Length);
                str = string.Format(@"regex:{0}.*{1}", Regex.Escape(str2), Regex.Escape(str3));
            }
            else
            {
                str = "string:" + prompt;
            }
            return str;
        }

        #endregion
    }

}
