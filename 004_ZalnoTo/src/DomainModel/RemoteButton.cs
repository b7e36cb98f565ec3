namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// The commands one button of a remote sends on press, hold, long hold and release.
    /// ButtonValue is the value the commands that take one use, e.g. a position.
    /// </summary>
    public class RemoteButton
    {
        public string RemoteID { get; set; }
        public byte ButtonNumber { get; set; }
        public RemoteButtonCommand PressCommand { get; set; }
        public RemoteButtonCommand HoldCommand { get; set; }
        public RemoteButtonCommand HoldLongCommand { get; set; }
        public RemoteButtonCommand ReleaseCommand { get; set; }
        public int ButtonValue { get; set; }
    }
}
