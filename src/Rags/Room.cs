/*
 * Holds one room's text, picture and group names, custom properties, exits and actions, and keeps
 * Exits at one Exit per direction. The constructor runs FixExits, so a new room starts with a
 * blank exit for each direction. GetExit repairs the list with FixExits when a lookup finds
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rags
{
    [Serializable]
    public class Room
    {
        public static readonly Guid VoidRoomGuid = new Guid("11111111-1111-1111-1111-111111111111");

        public Guid UniqueID = Guid.NewGuid();
        public string Name = string.Empty;
        public string SDesc = string.Empty;
        public string Description = string.Empty;
        public string RoomPic = "None";
        public string Group = "None";
        public List<CustomProperty> CustomProperties = new List<CustomProperty>();
        public ArrayList Exits = new ArrayList();
        public ArrayList Actions = new ArrayList();

        public Room()
        {
            FixExits();
        }

        /// <summary>Leaves one exit per direction, in direction order, keeping the first existing exit of each.</summary>
        public void FixExits()
        {
            // When two exits share a direction, only the first is kept. A direction with no exit
            // gets a new Exit whose only set field is Direction.
            ArrayList exits = new ArrayList();
            foreach (Exit.Directions direction in Enum.GetValues(typeof(Exit.Directions)))
            {
                Exit exit = null;
                foreach (Exit e in Exits)
                {
                    if (e.Direction == direction)
                    {
                        exit = e;
                        break;
                    }
                }
                exits.Add(exit ?? new Exit { Direction = direction });
            }
            Exits.Clear();
            Exits.AddRange(exits);
        }

        public Exit GetExit(Exit.Directions direction)
        {
            foreach (Exit e in Exits)
            {
                if (e.Direction == direction)
                {
                    return e;
                }
            }
            // After the repair each defined direction has an exit, so the second call returns from
            // the loop.
            FixExits();
            return GetExit(direction);
        }
        public string GetJSData()
        {
            return GameData.Js(this);
        }
    }
}
