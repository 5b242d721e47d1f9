using SpaceBuilder.Extendable;

namespace SpaceBuilder.Framework.Entities
{
    /// <summary>
    /// A member of the site, as the members table holds it.
    /// </summary>
    public class User
    {
        private readonly UserStatistics statistics = new UserStatistics();

        public int UserID { get; set; }
        public string DisplayName { get; set; }
        public UserType UserType { get; set; }
        public bool IsMemberAdministrator { get; set; }
        public UserStatistics Statistics { get { return statistics; } }
    }

    public class UserStatistics
    {
        public float UsableRMBMoney { get; set; }
    }
}

namespace SpaceBuilder.Extendable
{
    /// <summary>
    /// The member's type, stored as a number in the members table.
    /// </summary>
    public enum UserType
    {
        Person = 1
    }
}
