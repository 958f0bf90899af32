using System;
using System.Windows.Forms;

/// <summary>
/// This class is used to display the wait cursor until the class instance stays in scope.
/// Use this keyword 'using' to use this class.
/// </summary>
/// 

namespace Intel.SELRITIA.Utilities
{
    /// <summary>
    /// Meant for a using block: the previous cursor comes back on Dispose.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private Cursor m_objPreviousCursor;

        /// <summary>
        /// Constructor
        /// </summary>
        public WaitCursor()
        {
            this.m_objPreviousCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Dispose is explicit, so it is reached through IDisposable or a using block, not a direct
        /// call.
        /// </summary>
        void IDisposable.Dispose()
        {
            Cursor.Current = this.m_objPreviousCursor;
        }
    }
}
