using System;
using System.Collections.Generic;

namespace SpaceBuilder.Utils
{
    public static class Formatter
    {
        public static string FormatDate(DateTime date) { return date.ToString("yyyy-MM-dd"); }
    }
}

namespace TunyNet.Utils
{
    public static class ValueHelper
    {
        public static bool IsNullOrEmpty(string value) { return string.IsNullOrEmpty(value); }
    }

    public static class StringUtils
    {
        /// <summary>
        /// The text cut to at most that many characters.
        /// </summary>
        public static string Trim(string text, int length)
        {
            if (text == null || text.Length <= length) return text;
            return text.Substring(0, length);
        }
    }
}

namespace TunyNet.Data.Utils
{
    /// <summary>
    /// One page of records with the count of all records that match.
    /// </summary>
    public class PagingDataSet<T>
    {
        public PagingDataSet(IList<T> records, int totalRecords)
        {
            Records = records;
            TotalRecords = totalRecords;
        }

        public IList<T> Records { get; private set; }
        public int TotalRecords { get; private set; }
    }
}
