// Stand-in for WPF's System.Windows.Data.CompositeCollection and CollectionContainer (PresentationFramework),
// which Mono does not have. The domain model's Group builds them; nothing enumerates them under Mono.
using System.Collections;

namespace System.Windows.Data
{
    public class CollectionContainer
    {
        public IEnumerable Collection { get; set; }
    }

    public class CompositeCollection : ArrayList
    {
    }
}
