namespace ActivityManager.Core.Models.Visit
{
    /// <summary>A job's visit record.</summary>
    public class VisitModel
    {
    }
}
