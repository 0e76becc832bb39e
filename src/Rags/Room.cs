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

        public Room() { throw new NotImplementedException(); }
        public void FixExits() { throw new NotImplementedException(); }
        public Exit GetExit(Exit.Directions direction) { throw new NotImplementedException(); }
        public string GetJSData() { throw new NotImplementedException(); }
    }
}
