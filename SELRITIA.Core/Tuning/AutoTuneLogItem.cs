/*
 * Wraps XTU auto-tune log entries as IAutoTuneLogItem objects, copying author, text and timestamp
 * at construction. BuildLog converts a whole XTU log list, keeping its order.
 */
using System;
using System.Collections.Generic;

using XTU = Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Tuning
{
    internal class AutoTuneLogItem : IAutoTuneLogItem
    {
        #region fields
        private XTU.IAutoTuneLogItem _AutoTuneLogItem;
        #endregion

        #region .ctors
        public AutoTuneLogItem(XTU.IAutoTuneLogItem autoTuneLogItem)
        {
            _AutoTuneLogItem = autoTuneLogItem;

            // Author goes into a new list, so changes to it do not reach the XTU item.
            Author = new List<uint>(autoTuneLogItem.Author);
            Text = autoTuneLogItem.Text;
            Timestamp = autoTuneLogItem.TimeStamp;
        }
        #endregion

        #region IAutoTuneLogItem
        public IList<uint> Author { get; private set; }
        public string Text { get; private set; }
        public DateTime Timestamp { get; private set; }
        #endregion

        /// <summary>
        /// Maps each entry to one wrapper in the same order; an empty input gives an empty list.
        /// </summary>
        public static IList<IAutoTuneLogItem> BuildLog(IList<XTU.IAutoTuneLogItem> list)
        {
            IList<IAutoTuneLogItem> autoTuneLog = new List<IAutoTuneLogItem>();

            foreach (XTU.IAutoTuneLogItem log in list )
            {
                autoTuneLog.Add( new AutoTuneLogItem(log)) ;
            }

            return autoTuneLog;

        }
    }
}
