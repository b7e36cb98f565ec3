/*
 * Lists user kinds, numbered from Guest at 0 to SuperUser at 3.
 */
namespace ZalnoTo.DomainModel
{
    public enum UserType
    {
        Guest,
        Normal,
        Admin,
        SuperUser
    }
}
