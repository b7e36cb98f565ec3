/*
 * Plain record of a block's identity, type, source, owner, priority, position and angle, whose
 * ToString joins them into one labelled line of text.
 */
using System;

namespace ZalnoTo.DomainModel
{
    public class Block
    {
        public string ID { get; set; }
        public int Priority { get; set; }
        public int Position { get; set; }
        public int Angle { get; set; }
        public BlockType Type { get; set; }
        public string Source { get; set; }
        public string Owner { get; set; }

        public override string ToString()
        {
            return ID + " type: " + Type + " src: " + Source + " prio: " + Priority + " pos: " + Position + " ang: " + Angle + "owner: " + Owner;
        }
    }
}
