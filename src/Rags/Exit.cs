using System;

namespace Rags
{
    [Serializable]
    public class Exit
    {
        public enum Directions { North, South, East, West, Up, Down, NorthWest, NorthEast, SouthWest, SouthEast, In, Out }

        public Directions Direction;
        public bool bActive;
        public string DestinationRoom = string.Empty;
        public string PortalObjectName = "<None>";

        public static Directions GetOppositeDir(Directions direction) { throw new NotImplementedException(); }
    }
}
