using System.Collections.ObjectModel;

namespace ActivityManager.Core.Models.PurchaseReport
{
    /// <summary>The summary of a checklist: its sections, or its warranty claims and their sections.</summary>
    public class SummaryPresentationModel : BaseModel
    {
        public SummaryPresentationModel(bool hasClaims)
        {
            HasClaims = hasClaims;
        }

        public bool HasClaims { get; }
        public ObservableCollection<SummarySectionItem> Sections { get; set; }
        public ObservableCollection<SummaryClaimItem> Claims { get; set; }
    }
}
