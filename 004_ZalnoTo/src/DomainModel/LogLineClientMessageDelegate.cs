/*
 * Declares a callback that turns a LogLine into a string message.
 */
namespace ZalnoTo.DomainModel
{
    public delegate string LogLineClientMessageDelegate(LogLine line);
}
