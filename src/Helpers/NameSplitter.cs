/*
 * Splits one full-name string in two at the first comma, or at the first space when there is no
 * comma. The text before the separator goes to FirstName and the text after it to LastName.
 * ParseName is the only method and builds a fresh instance on each call; it never sets MiddleName
 * or SalutationName, so they stay null.
 */
using System;

namespace iService.Helpers
{
    public class NameSplitter
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public string SalutationName { get; set; }

        public static NameSplitter ParseName(string name)
        {
            var parsed = new NameSplitter();

            // Null or empty input returns an instance whose properties are all null, not empty
            // strings.
            if (string.IsNullOrEmpty(name))
            {
                return parsed;
            }

            // Only the first comma splits, so "Ann,Lee,Jr" gives FirstName "Ann" and LastName
            // "Lee,Jr".
            if (name.Contains(","))
            {
                var index = name.IndexOf(",", StringComparison.Ordinal);

                if (index == -1)
                {
                    parsed.LastName = name.Trim();
                    parsed.FirstName = string.Empty;
                }
                else if (index == name.Length - 1)
                {
                    // A trailing comma, as in "Lee,", strips every comma and makes the whole text
                    // LastName.
                    parsed.LastName = name.Replace(",", "").Trim();
                    parsed.FirstName = string.Empty;
                }
                else if (index == 0)
                {
                    parsed.LastName = string.Empty;
                    // A leading comma, as in ",Ann", makes the whole text FirstName with its
                    // commas removed.
                    parsed.FirstName = name.Replace(",", "").Trim();
                }
                else
                {
                    parsed.LastName = name.Substring(index + 1).Trim();
                    parsed.FirstName = name.Substring(0, index).Replace(",", "").Trim();
                }

                return parsed;
            }

            else
            {
                var index = name.IndexOf(" ", StringComparison.Ordinal);

                if (index == -1)
                {
                    parsed.LastName = name.Trim();
                    parsed.FirstName = string.Empty;
                }
                else if (index == name.Length - 1)
                {
                    // A single word with a trailing space, such as "Lee ", has every space removed
                    // and becomes LastName "Lee".
                    parsed.LastName = name.Replace(" ", "").Trim();
                    parsed.FirstName = string.Empty;
                }
                else if (index == 0)
                {
                    parsed.LastName = string.Empty;
                    // A leading space removes every space, so " Ann Lee" gives FirstName "AnnLee"
                    // and an empty LastName.
                    parsed.FirstName = name.Replace(" ", "").Trim();
                }
                else
                {
                    // "Mary Ann Lee" gives FirstName "Mary" and LastName "Ann Lee", because only
                    // the first space splits.
                    parsed.LastName = name.Substring(index + 1).Trim();
                    parsed.FirstName = name.Substring(0, index).Replace(" ", "").Trim();
                }

                return parsed;
            }
        }
    }
}
