/*
 * Backing fields for the icon colours of summary question, section and claim items, kept apart
 * from the rest of each partial class.
 */
using Xamarin.Forms;

namespace ActivityManager.Core.Models.PurchaseReport
{
    public partial class SummaryQuestionItem
    {
        private Color _answeredIconColor;
        private Color _passedIconColor;
    }

    public partial class SummarySectionItem
    {
        private Color _iconColor;
    }
}

namespace ActivityManager.Core.Models.PurchaseReport
{
    public partial class SummaryClaimItem
    {
        private Color _iconColor;
    }
}
