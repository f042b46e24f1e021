/*
 * Splits a list into consecutive chunks of a fixed size, emptying the input list as it goes.
 */
using System;
using System.Collections.Generic;

namespace AttendProLite.Managers
{
    class Utility
    {
        /// <summary>
        /// Example: five items with chunkSize 2 give chunks of 2, 2 and 1, and an empty list gives
        /// none.
        /// </summary>
        public List<List<T>> BreakIntoChunks<T>(List<T> list, int chunkSize)
        {
            if (chunkSize <= 0)
            {
                throw new ArgumentException("chunkSize must be greater than 0.");
            }

            List<List<T>> result = new List<List<T>>();

            while (list.Count > 0)
            {
                int count = list.Count > chunkSize ? chunkSize : list.Count;
                result.Add(list.GetRange(0, count));
                list.RemoveRange(0, count);
            }

            return result;
        }
    }
}
