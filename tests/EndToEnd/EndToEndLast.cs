using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Intel.SELRITIA.Tests.EndToEnd.EndToEndLast", "SELRITIA.Tests")]

namespace Intel.SELRITIA.Tests.EndToEnd
{
    /// <summary>
    /// Runs the end-to-end tests after the others, in the order xunit gives otherwise: their
    /// in-process server replaces the IoC registrations and the static cooling-knob lists that the
    /// other tests' plugin manager shares.
    /// </summary>
    public class EndToEndLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.Contains(".EndToEnd.") ? 1 : 0);
        }
    }
}
