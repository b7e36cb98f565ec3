/*
 * Event data carrying a Group; the derived type adds a Function and a Success field that stays
 * false until a handler sets it.
 */
using System;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    public class GroupEventArgs : EventArgs
    {
        public Group Group;
        public GroupEventArgs(Group group) { Group = group; }
    }

    public class GroupFunctionEventArgs : GroupEventArgs
    {
        public Function Function;
        public bool Success;
        public GroupFunctionEventArgs(Group group, Function function) : base(group) { Function = function; }
    }
}
