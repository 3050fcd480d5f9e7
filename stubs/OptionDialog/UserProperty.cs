// Stand-in for the maker's profile property dialog library OptionDialog (and OptionDialogR5, the same
// source built with R5 defined): UserProperty, the user data a
// dialog hands back (one user of a multiple-users entry), with the fields 006_ManagerTool reads and sets.
#if R5
namespace OptionDialogR5
#else
namespace OptionDialog
#endif
{
    /// <summary>The identification data of one user as entered in the property dialog.</summary>
    public class UserProperty
    {
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string TelephoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string Department { get; set; }
        public string NetworkEnvironment { get; set; }
        public string Notes { get; set; }
    }
}
