/*
 * Takes a snapshot of an XTU test as an ITest: its ID as a string, a copy of its metadata, and its
 * configuration settings keyed by parameter ID.
 */
using System.Collections.Generic;

using XTU = Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Tuning
{
    internal class XtuTest : ITest
    {
        private XTU.ITest _Test;

        public XtuTest( XTU.ITest test )
        {
            _Test = test;

            ID = ( test.ID ).ToString();
            Metadata = new Dictionary<string, string>(test.Metadata);
            Configuration = new Dictionary<string, string>();

            try
            {
                foreach (XTU.IConfigParam param in test.Configuration.GetSettings( null, 0) )
                {
                    Configuration.Add( (param.ID).ToString(), param.Value );
                }
            }
            catch
            {
                // A failure partway through, including a duplicate parameter ID, clears the
                // dictionary. Configuration is therefore either complete or empty, never partial.
                Configuration.Clear();
            }
        }



    #region ITest
        public IDictionary<string, string> Configuration { get; private set; }
        public string ID { get; private set; }
        public IDictionary<string, string> Metadata { get; private set; }
    #endregion
    }
}
