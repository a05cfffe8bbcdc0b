/*
 * Finds and fills ${name} placeholders in text: extractTags collects the distinct names found, and
 * replaceTags substitutes each dictionary value for its key.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

namespace Z_Notifier.Lib
{
    public static class TemplateParser
    {
        public static HashSet<string> extractTags(string text)
        {
            var set = new HashSet<string>();
            // \w+ allows only letters, digits and underscores, so ${first name} is not matched;
            // "${a}x${a}" yields the set {a}.
            string pattern = @"\${(\w+)}";
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
            Match m = r.Match(text);
            while (m.Success)
            {
                for (int i = 1; i <= 2; i++)
                {
                    Group g = m.Groups[i];
                    CaptureCollection cc = g.Captures;
                    for (int j = 0; j < cc.Count; j++)
                    {
                        Capture c = cc[j];
                        set.Add(c.ToString());
                    }
                }
                m = m.NextMatch();
            }

            return set;
        }

        public static string replaceTags(string text, Dictionary<string, string> tags)
        {
            foreach (string key in tags.Keys)
            {
                // Replacement is literal and case-sensitive; placeholders without a key stay
                // untouched.
                text = text.Replace("${" + key + "}", tags[key]);
            }
            return text;
        }
    }
}
