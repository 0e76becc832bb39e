/*
 * Serializable action command made of a CommandType and up to three string parts. The static Parts
 * table says how many parts each type uses and what each one names. PartsOf looks that up,
 * ContainsValue searches only the used parts, and PopulateComboWithCommands fills a picker that
 * can leave out the types listed in Hidden.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Rags
{
    [Serializable]
    public class Command
    {
        /// <summary>
        /// Parts below is indexed by this enum's ordinal, so any new value needs a matching row
        /// there.
        /// </summary>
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

        /// <summary>What each used Part names, per CommandType in enum order.</summary>
        private static readonly PartKind[][] Parts =
        {
            new[] { PartKind.Text },
            new[] { PartKind.Room },
            new[] { PartKind.Object, PartKind.Room },
            new[] { PartKind.Object },
            new[] { PartKind.Object, PartKind.Character },
            new[] { PartKind.Object, PartKind.Bool },
            new[] { PartKind.Object, PartKind.Bool },
            new[] { PartKind.Object, PartKind.Bool },
            new[] { PartKind.Character, PartKind.Room },
            new[] { PartKind.Variable, PartKind.Value },
            new[] { PartKind.Room, PartKind.Direction, PartKind.Bool }
        };

        /// <summary>
        /// Indexes by the enum's integer value; a value with no row throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static PartKind[] PartsOf(CommandType type)
        {
            return Parts[(int)type];
        }

        public static void PopulateComboWithCommands(ComboBox combo, bool bApplyFilter)
        {
            combo.Items.Clear();
            // Items are added as the enum values themselves, in declaration order, so the combo
            // shows their names.
            foreach (CommandType type in Enum.GetValues(typeof(CommandType)))
            {
                if (!bApplyFilter || !Hidden.Contains(type))
                {
                    combo.Items.Add(type);
                }
            }
        }

        /// <summary>
        /// Only the parts the type uses are searched; for example, MovePlayer checks Part1 alone,
        /// even if Part2 holds text.
        /// </summary>
        public bool ContainsValue(string value)
        {
            return Condition.PartsContain(PartsOf(CmdType).Length, value, Part1, Part2, Part3);
        }
    }
}
