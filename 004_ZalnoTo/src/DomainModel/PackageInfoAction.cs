/*
 * Lists package actions: Upgrade at 0, Install at 1 and Remove at 2.
 */
namespace ZalnoTo.DomainModel
{
    public enum PackageInfoAction
    {
        Upgrade,
        Install,
        Remove
    }
}
