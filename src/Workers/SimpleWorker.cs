/*
 * A table overlay whose IsEnabled check always returns true.
 */
using Overlays;

namespace Workers
{
    internal class SimpleWorker : TableOverlay
    {
        protected override bool IsEnabled() => true;
    }
}
