namespace ActivityManager.Core.Constants
{
    /// <summary>The job types (JobModel.Type) that have a checklist.</summary>
    public static class TaskType
    {
        public const int Audit = 1;
        public const int HP = 4;
    }
}
