// Stand-in for NatCorder's clocks: a clock gives the timestamps (nanoseconds) that inputs put on
// frames; RealtimeClock counts wall time from its creation with a Stopwatch.
using System.Diagnostics;

namespace NatCorder.Clocks
{
    public interface IClock
    {
        /// <summary>Current time in nanoseconds.</summary>
        long Timestamp { get; }
    }

    public sealed class RealtimeClock : IClock
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public long Timestamp => (long)(_stopwatch.ElapsedTicks * (1_000_000_000.0 / Stopwatch.Frequency));
    }
}
