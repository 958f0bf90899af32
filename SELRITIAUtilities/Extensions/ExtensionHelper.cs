using System.Collections.Generic;
using Intel.SELRITIA.Tuning;
using System;
namespace Intel.SELRITIA.Utilities.Extensions
{
    public static class ExtensionHelper
    {
        /// <summary>
        /// Given a List<ITuningValue> will iterate over the items against each
        /// other until the lowest value is determined.
        /// 
        /// Note that the ITuningValue's can consist of differently concrete classes.
        /// This extension method computes for the Value property for each item.
        /// 
        /// </summary>
        /// <param name="tuningValueList"></param>
        public static ITuningValue GetMinValue(this IList<ITuningValue> tuningValueList)
        {
            if (0 == tuningValueList.Count)
                throw new Exception("No items in tuningValueList to compute a max ITuningValue from.");

            // The first item seeds the scan, so ties keep the earliest entry and a single-item
            // list returns that item.
            ITuningValue minValue = tuningValueList[0];
            foreach (ITuningValue entry in tuningValueList)
            {
                if (minValue.Value > entry.Value)
                    minValue = entry;
            }
            return minValue;
        }

        public static ITuningValue GetMaxValue(this IList<ITuningValue> tuningValueList)
        {
            // An empty list throws rather than returning null, so callers must check Count first.
            if (0 == tuningValueList.Count)
                throw new Exception("No items in tuningValueList to compute a max ITuningValue from.");

            ITuningValue maxValue = tuningValueList[0];
            foreach (ITuningValue entry in tuningValueList)
            {
                // Strict less-than keeps the first of several equal maxima.
                if (maxValue.Value < entry.Value)
                    maxValue = entry;
            }
            return maxValue;
        }

    }
}
