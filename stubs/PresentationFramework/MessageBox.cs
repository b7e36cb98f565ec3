// Stand-in for WPF's System.Windows.MessageBox (PresentationFramework), which Mono does not have.
// There are no windows under Mono: the text goes to standard error and the answer is OK.
namespace System.Windows
{
    public enum MessageBoxResult
    {
        OK = 1
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.Error.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
