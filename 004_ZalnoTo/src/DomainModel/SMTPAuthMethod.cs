/*
 * Lists SMTP authentication methods Plain, Login and CramMD5, numbered 0 to 2.
 */
namespace ZalnoTo.DomainModel
{
    public enum SMTPAuthMethod
    {
        Plain,
        Login,
        CramMD5
    }
}
