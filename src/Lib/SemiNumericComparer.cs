/*
 * Orders ZFolder objects by id. Ids that parse as integers sort by value and come before all other
 * ids, which sort alphabetically ignoring case; for example "10", "inbox", "2" order as "2", "10",
 * "inbox".
 */
using Z_Notifier.Classes;
using System;
using System.Collections.Generic;

namespace Z_Notifier.Lib
{
    public class SemiNumericComparer: IComparer<ZFolder>
    {
        public int Compare(ZFolder f1, ZFolder f2)
        {
            String s1 = f1.id;
            String s2 = f2.id;

            if (IsNumeric(s1) && IsNumeric(s2))
            {
                if (Convert.ToInt32(s1) > Convert.ToInt32(s2)) return 1;
                if (Convert.ToInt32(s1) < Convert.ToInt32(s2)) return -1;
                if (Convert.ToInt32(s1) == Convert.ToInt32(s2)) return 0;
            }

            if (IsNumeric(s1) && !IsNumeric(s2))
                return -1;

            else if (!IsNumeric(s1) && IsNumeric(s2))
                return 1;

            else
                return String.Compare(s1, s2, true);
        }

        /// <summary>
        /// A value counts as numeric when Convert.ToInt32 parses it, so "-3" qualifies. Only
        /// FormatException maps to false, so an id beyond Int32 range throws OverflowException out
        /// of Compare.
        /// </summary>
        public static bool IsNumeric(object value)
        {
            try
            {
                int i = Convert.ToInt32(value.ToString());
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
