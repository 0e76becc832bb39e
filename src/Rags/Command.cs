using System;
using System.Collections;
using System.Windows.Forms;

namespace Rags
{
    [Serializable]
    public class Command
    {
        public enum CommandType
        {
            DisplayText, MovePlayer, MoveObjectToRoom, MoveObjectToPlayer, MoveObjectToCharacter,
            SetObjectOpen, SetObjectLocked, SetObjectVisible, MoveCharacterToRoom, SetVariable, SetExitActive
        }

        /// <summary>The command types the pickers leave out when asked to filter (CommandConditionFilter).</summary>
        public static ArrayList Hidden = new ArrayList();

        public CommandType CmdType;
        public string Part1 = string.Empty;
        public string Part2 = string.Empty;
        public string Part3 = string.Empty;

        public static PartKind[] PartsOf(CommandType type) { throw new NotImplementedException(); }
        public static void PopulateComboWithCommands(ComboBox combo, bool bApplyFilter) { throw new NotImplementedException(); }
        public bool ContainsValue(string value) { throw new NotImplementedException(); }
    }
}
