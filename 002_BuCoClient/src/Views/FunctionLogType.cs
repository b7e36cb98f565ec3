/*
 * Names the states a function can have in a log, either steady or just switched.
 */
namespace BuCoClient.Views {
    public enum FunctionLogType { Active, Inactive, Activated, Inativated }
}
