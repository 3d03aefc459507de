namespace BorePlannerLite.Models
{
    /// <summary>
    /// The signed-in user as the sign-in service's user-info answer names it: given and family
    /// name, e-mail and the groups (roles) the tier is decoded from.
    /// </summary>
    public class UserAccount
    {
        public string given_name { get; set; }
        public string family_name { get; set; }
        public string mail { get; set; }
        public string[] Roles { get; set; }
    }
}
