using System;
using System.Linq;
using Intel.SELRITIA.Tuning;

namespace Intel.SELRITIA.Adapters
{
    /// <summary>
    /// Delegate used to transfer test status from workers to the Main application.
    /// This delegate is used in the Progress report event.
    /// </summary>
    /// <param name="o">sender object</param>
    /// <param name="value">ITestStatus</param>
    public delegate void TestStatusDelegate(object o, ITestStatus value);
 
}
