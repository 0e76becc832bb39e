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
        public DateTime dtDateTime = DateTime.Now;
        public string dMin = string.Empty;
        public string dMax = string.Empty;
        public bool bEnforceRestrictions;
        public ArrayList VarArray = new ArrayList();
        public string VarComment = string.Empty;
        public string GroupName = string.Empty;
        public List<CustomProperty> CustomProperties = new List<CustomProperty>();

        public GameVariable(string name) { varname = name; }
        public void UpdateGroupName() { throw new NotImplementedException(); }
        public string GetJSData() { throw new NotImplementedException(); }
    }
}
