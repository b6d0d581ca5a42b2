using System.Globalization;

namespace PriroTia.Chorus.InteroperationBaseline
{
    /// <summary>
    /// Specifies the behavior that defines the sequence while a message will be sent to multiple subscribers.
    /// </summary>
    public class SequenceBehavior : SubscriberBehavior
    {
        /// <summary>
        /// Gets the sequence number while a message will be sent to multiple subscribers. Smaller number gets higher priority.
        /// </summary>
        public int Sequence { get; private set; }

        /// <summary>
        /// Initializes a new instance of SequenceBehavior class.
        /// </summary>
        /// <param name="sequence">Sequence number while a message will be sent to multiple subscribers. Larger number gets higher priority.</param>
        public SequenceBehavior(int sequence)
        {
            // Any int is accepted with no range check. The property says a smaller number wins,
            // while this parameter says a larger one does; the ordering itself is not decided
            // here.
            Sequence = sequence;
        }

        /// <summary>
        /// Returns a string that represents the sequence.
        /// </summary>
        /// <returns>A string that represents the sequence.</returns>
        public override string ToString()
        {
            // Formatted with the current culture, so negative numbers follow local sign
            // conventions, for example "Sequence = -3.".
            return string.Format(CultureInfo.CurrentCulture, "Sequence = {0}.", Sequence);
        }
    }
}
