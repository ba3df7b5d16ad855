/*
 * Looks up one calendar's entries by a fragment of their title, reading all of them in title order
 * and then filtering in memory.
 */
using System;
using System.Collections.Generic;

namespace framework_business
{
    public static class xCalendar
    {
        /// <summary>"title-recId" for the calendar's entries whose title holds the prefix (in any case).</summary>
        public static List<string> SearchCalendar(string prefix, int calendarId)
        {
            List<string> results = new List<string>();
            foreach (oCalendarEntry entry in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEntry), "calendarId", calendarId.ToString(), "title"))
                if (entry.title.IndexOf(prefix, StringComparison.OrdinalIgnoreCase) >= 0)
                    results.Add(entry.title + "-" + entry.recId);
            return results;
        }
    }
}
