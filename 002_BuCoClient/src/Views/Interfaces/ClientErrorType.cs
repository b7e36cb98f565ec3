/*
 * Error kinds for saving and loading a configuration, each split into not valid, IO and format.
 */
namespace BuCoClient.Views.Interfaces {
    public enum ClientErrorType { ErrorSaveConfigNotValid, ErrorSaveConfigIO, ErrorSaveConfigFormat, ErrorLoadConfigNotValid, ErrorLoadConfigIO, ErrorLoadConfigFormat }
}
