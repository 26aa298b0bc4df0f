/*
 * Splits a polled input word into six 0-or-1 flags, one an input.
 */
namespace CMIOManager.Motor
{
    /// <summary>
    /// The motor's inputs as last polled, each 0 or 1.
    /// </summary>
    public class InputStatus
    {
        /// <summary>
        /// Bits above bit 5 are dropped; bits 37 (binary 100101) gives IN1, IN3 and IN6 1, the rest
        /// 0.
        /// </summary>
        public InputStatus(int bits)
        {
            IN1 = bits & 1;
            IN2 = (bits >> 1) & 1;
            IN3 = (bits >> 2) & 1;
            IN4 = (bits >> 3) & 1;
            IN5 = (bits >> 4) & 1;
            IN6 = (bits >> 5) & 1;
        }

        public int IN1 { get; private set; }
        public int IN2 { get; private set; }
        public int IN3 { get; private set; }
        public int IN4 { get; private set; }
        public int IN5 { get; private set; }
        public int IN6 { get; private set; }
    }
}
