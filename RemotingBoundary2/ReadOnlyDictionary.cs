using System;
using System.Collections.Generic;

namespace Intel.Utilities
{
    /// <summary>
    /// A read-only, serializable view of a dictionary, for values handed over remoting (here, in
    /// the one assembly the client loads, so that it can read them).
    /// </summary>
    [Serializable]
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
