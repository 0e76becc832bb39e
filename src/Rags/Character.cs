/*
 * Serializable design-time character holding its name, gender, portrait, description, custom
 * properties and actions. GetJSData returns GameData's script form of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rags
{
    [Serializable]
    public class Character
    {
        public string Charname = string.Empty;
        public string CharnameOverride = string.Empty;
        public Player.Gender CharGender;
        /// <summary>
        /// A new character starts in the void room; its location is stored as the room's Guid
        /// string.
        /// </summary>
        public string CurrentRoom = Room.VoidRoomGuid.ToString();
        public string CharPortrait = string.Empty;
        public string Description = string.Empty;
        public bool bAllowInventoryInteraction;
        public List<CustomProperty> CustomProperties = new List<CustomProperty>();
        public ArrayList Actions = new ArrayList();

        public Character(string name) { Charname = name; }
        public string GetJSData()
        {
            return GameData.Js(this);
        }
    }
}
