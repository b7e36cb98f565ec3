/*
 * Lists remote access levels; codes do not rank access, as Disabled sits between UseAndEdit and
 * UseButNoEdit.
 */
namespace ZalnoTo.DomainModel
{
    public enum UserRemoteAccess
    {
        UseAndEdit = 0,
        Disabled = 1,
        UseButNoEdit = 2,
    }
}
