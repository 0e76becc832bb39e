/*
 * Serializable exit from a room, holding a direction, an active flag, a destination room and a
 * portal object name that defaults to "<None>". GetOppositeDir maps each direction to its reverse,
 * for example NorthWest to SouthEast.
 */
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

        public static Directions GetOppositeDir(Directions direction)
        {
            switch (direction)
            {
                case Directions.North: return Directions.South;
                case Directions.South: return Directions.North;
                case Directions.East: return Directions.West;
                case Directions.West: return Directions.East;
                case Directions.Up: return Directions.Down;
                case Directions.Down: return Directions.Up;
                case Directions.NorthWest: return Directions.SouthEast;
                case Directions.SouthEast: return Directions.NorthWest;
                case Directions.NorthEast: return Directions.SouthWest;
                case Directions.SouthWest: return Directions.NorthEast;
                case Directions.In: return Directions.Out;
                // Out is the only direction without its own case, so it lands here and returns In,
                // as does any value outside the enum.
                default: return Directions.In;
            }
        }
    }
}
