using System;
using System.Collections.Generic;
using System.Linq;
using Intel.SELRITIA;

namespace Intel.SELRITIA.Adapters
{
    /// <summary>
    /// Delegate used to transfer monitor data
    /// from workers to the main application.
    /// </summary>
    /// <param name="o">sender object</param>
    /// <param name="value">IList of monitored objects</param>
    public delegate void MonitorDelegate(object o, IList<IValue> value);
}
