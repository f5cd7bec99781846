/*
 * Holds the salutation choices; the property builds a fresh list on each read, so changes one
 * caller makes never reach another.
 */
using System.Collections.Generic;

namespace BrasaBex.Common
{
    public static class Constants
    {
        public static List<string> Salutations => new List<string>
        {
            "Mr.",
            "Mrs.",
            "Miss",
            "Ms.",
            "Dr.",
            "Prof.",
            "Rev.",
            "Other"
        };
    }
}
