using System;
using System.Collections;
using System.Windows.Forms;

namespace Rags
{
    [Serializable]
    public class Condition
    {
        public enum ConditionType
        {
            PlayerInRoom, PlayerHasObject, ObjectInRoom, ObjectOpen, ObjectLocked, ObjectVisible,
            CharacterInRoom, VariableEquals, ExitActive
        }

        /// <summary>The condition types the pickers leave out when asked to filter (CommandConditionFilter).</summary>
        public static ArrayList Hidden = new ArrayList();

        public ConditionType CondType;
        public string Part1 = string.Empty;
        public string Part2 = string.Empty;
        public string Part3 = string.Empty;

        public static PartKind[] PartsOf(ConditionType type) { throw new NotImplementedException(); }
        public static void PopulateComboWithConditions(ComboBox combo, bool bApplyFilter) { throw new NotImplementedException(); }
        public bool ContainsValue(string value) { throw new NotImplementedException(); }
    }
}
