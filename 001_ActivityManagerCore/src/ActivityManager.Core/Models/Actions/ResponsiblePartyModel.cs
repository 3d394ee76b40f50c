/*
 * Pairs a responsible party's name with an integer form type.
 */
namespace ActivityManager.Core.Models.Actions
{
    public class ResponsiblePartyModel
    {
        public string Name { get; set; }

        public int FormType { get; set; }
    }
}
