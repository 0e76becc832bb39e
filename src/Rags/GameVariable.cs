/*
 * Holds one game variable: its name and type, its text, number and date values, min and max as
 * text, an array for the array types, a comment, a group and custom properties. UpdateGroupName
 * refreshes the group from the Variables row found by varname.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rags
{
    [Serializable]
    public class GameVariable
    {
        public enum VarType { Number, Text, DateTime, NumberArray, TextArray, DateTimeArray }

        public string varname = string.Empty;
        public VarType vartype = VarType.Number;
        public string sString = string.Empty;
        public double dNumType;
        /// <summary>
        /// Defaults to the time the variable is constructed.
        /// </summary>
        public DateTime dtDateTime = DateTime.Now;
        public string dMin = string.Empty;
        public string dMax = string.Empty;
        public bool bEnforceRestrictions;
        public ArrayList VarArray = new ArrayList();
        public string VarComment = string.Empty;
        public string GroupName = string.Empty;
        public List<CustomProperty> CustomProperties = new List<CustomProperty>();

        /// <summary>
        /// This is the only constructor, so every variable is created with its name.
        /// </summary>
        public GameVariable(string name) { varname = name; }
        /// <summary>Re-reads GroupName from the Variables table, which Form1 edits with SQL; keeps it when there is no row.</summary>
        public void UpdateGroupName()
        {
            if (GameData.Scalar("select GroupName from Variables where VarName=@name", "@name", varname) is string group)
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
