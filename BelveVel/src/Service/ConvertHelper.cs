/*
 * Parses any object's string form into a DateTime with the invariant culture. It returns null for
 * null input or for text that does not parse.
 */
using System;
using System.Globalization;

namespace BelveVel.Service
{
    public class ConvertHelper
    {
        public ConvertHelper()
        {
        }
        public static DateTime? ConvertDateTime(object obj)
        {
            if (obj == null)
            { return null; }
            DateTime date;
            CultureInfo provider = CultureInfo.InvariantCulture;

            // Because the culture is fixed, parsing does not depend on the device's regional
            // settings. Text such as "not a date" yields null.
            if (DateTime.TryParse(obj.ToString(), provider, DateTimeStyles.None, out date))
                return date;
            else
                return null;
        }
    }
}
