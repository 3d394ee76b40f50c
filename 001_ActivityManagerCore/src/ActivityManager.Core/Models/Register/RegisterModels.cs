/*
 * Holds what a registration form collects: the user's forename, surname, email address, password
 * and agreement to the terms, plus a chosen hierarchy entry with its name, localisation key and
 * value.
 */
namespace ActivityManager.Core.Models.Register
{
    public class RegisterModel
    {
        public string Forename { get; set; }
        public string Surname { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public bool HasAgreedToTerms { get; set; }
        public RegisterHierarchyModel SelectedHierarchy { get; set; }
    }

    public class RegisterHierarchyModel
    {
        public string Name { get; set; }
        public string LocalisationKey { get; set; }
        public string Value { get; set; }
    }
}
