/*
 * Carries one generic position to event handlers, which may replace it.
 */
using System;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    public class PositionEventArgs : EventArgs
    {
        public GenericPosition Position { get; set; }
    }
}
