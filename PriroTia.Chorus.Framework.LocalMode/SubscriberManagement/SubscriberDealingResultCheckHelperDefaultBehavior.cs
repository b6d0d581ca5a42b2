/*
 * Default result check: any non-null value counts as finished and null counts as not finished, and
 * ToString states that rule as readable text.
 */
using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Framework.LocalMode.SubscriberManagement
{
    internal class SubscriberDealingResultCheckHelperDefaultBehavior: SubscriberDealingResultCheckHelperBehavior
    {
        public override bool CheckFinished(object value)
        {
            return !(value==null);
        }

        public override string ToString()
        {
            return "Dealing Result Check Default Helper. Method: Not equals to null.";
        }
    }
}
