/*
 * Holds one game item's data: its text, where it is (a location kind plus a location name), flags,
 * weight, custom properties and actions. UpdateGroupName refreshes GroupName from the Items row
 * whose UniqueID matches this object's identifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rags
{
    [Serializable]
    public class GameObject
    {
        public enum LocationType { Object, Room, Player, Character, Nowhere, Portal, Inventory }

        /// <summary>
        /// Each new instance gets a fresh Guid, and its string form is the key UpdateGroupName
        /// looks up in Items.
        /// </summary>
        public Guid UniqueIdentifier = Guid.NewGuid();
        public string name = string.Empty;
        public string sdesc = string.Empty;
        public string description = string.Empty;
        public string preposition = string.Empty;
        public LocationType locationtype = LocationType.Nowhere;
        public string locationname = string.Empty;
        public string GroupName = string.Empty;
        public bool bCarryable, bWearable, bOpenable, bLockable, bEnterable, bReadable, bContainer;
        /// <summary>
        /// Every flag starts false except bVisible, which starts true.
        /// </summary>
        public bool bOpen, bLocked, bWorn, bVisible = true, bImportant;
        public double dWeight;
        public List<CustomProperty> CustomProperties = new List<CustomProperty>();
        public ArrayList Actions = new ArrayList();
        public ArrayList LayeredZoneLevels = new ArrayList();

        /// <summary>Re-reads GroupName from the Items table, which Form1 edits with SQL; keeps it when there is no row.</summary>
        public void UpdateGroupName()
        {
            // Any result that is not a string, such as a NULL column, also leaves GroupName
            // unchanged.
            if (GameData.Scalar("select GroupName from Items where UniqueID=@id", "@id", UniqueIdentifier.ToString()) is string group)
            {
                GroupName = group;
            }
        }
        public string GetJSData()
        {
            return GameData.Js(this);
        }
    }
}
