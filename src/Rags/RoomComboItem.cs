/*
 * Pairs a room's id with its name for a list control. ToString returns the name, so the control
 * shows the name while the id travels with the item.
 */
using System;

namespace Rags
{
    public class RoomComboItem
    {
        public Guid UniqueID { get; set; }
        public string RoomName { get; set; }

        public RoomComboItem() { }

        public RoomComboItem(Guid id, string name)
        {
            UniqueID = id;
            RoomName = name;
        }

        public override string ToString()
        {
            return RoomName;
        }
    }
}
