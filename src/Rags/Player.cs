/*
 * Holds the player's settings: name and gender with a flag to prompt for each, a portrait name, a
 * description, the starting room, a weight limit with a flag to enforce it, custom properties and
 * actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rags
{
    [Serializable]
    public class Player
    {
        public enum Gender { Male, Female, Other }

        public string Name = string.Empty;
        public Room StartingRoom;
        public bool bPromptForName;
        public bool bPromptForGender;
        public Gender PlayerGender;
        public string PlayerPortrait = string.Empty;
        public string Description = string.Empty;
        public bool bEnforceWeight;
        public double dWeightLimit;
        public List<CustomProperty> CustomProperties = new List<CustomProperty>();
        public ArrayList Actions = new ArrayList();

        public string GetJSData()
        {
            return GameData.Js(this);
        }
    }
}
