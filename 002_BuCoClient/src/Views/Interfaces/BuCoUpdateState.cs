/*
 * Stages reported for an update, listed from NotStarted to Reboot, plus Done and Failed.
 */
namespace BuCoClient.Views.Interfaces {
    public enum BuCoUpdateState { NotStarted, Download, Upload, Verify, Commit, Reboot, Done, Failed }
}
