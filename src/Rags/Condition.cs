/*
 * Serializable action condition made of a ConditionType and up to three string parts. It mirrors
 * Command: the static Parts table gives the parts each type uses, PartsOf looks them up, and the
 * combo filler can leave out types in Hidden. PartsContain is the shared search that both classes'
 * ContainsValue use.
 */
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

        /// <summary>What each used Part names, per ConditionType in enum order.</summary>
        private static readonly PartKind[][] Parts =
        {
            new[] { PartKind.Room },
            new[] { PartKind.Object },
            new[] { PartKind.Object, PartKind.Room },
            new[] { PartKind.Object },
            new[] { PartKind.Object },
            new[] { PartKind.Object },
            new[] { PartKind.Character, PartKind.Room },
            new[] { PartKind.Variable, PartKind.Value },
            new[] { PartKind.Room, PartKind.Direction }
        };

        /// <summary>
        /// Indexes by the enum's integer value, so Parts must keep the enum's order and length.
        /// </summary>
        public static PartKind[] PartsOf(ConditionType type)
        {
            return Parts[(int)type];
        }

        public static void PopulateComboWithConditions(ComboBox combo, bool bApplyFilter)
        {
            combo.Items.Clear();
            foreach (ConditionType type in Enum.GetValues(typeof(ConditionType)))
            {
                if (!bApplyFilter || !Hidden.Contains(type))
                {
                    combo.Items.Add(type);
                }
            }
        }

        public bool ContainsValue(string value)
        {
            return PartsContain(PartsOf(CondType).Length, value, Part1, Part2, Part3);
        }

        /// <summary>
        /// Case-insensitive substring search over the first used parts. For example, the value
        /// "kit" matches a Part1 of "Kitchen". A null or empty value always gives false, and null
        /// parts are skipped. used must not exceed the number of parts passed, which is three from
        /// both callers, and the longest row is three.
        /// </summary>
        internal static bool PartsContain(int used, string value, params string[] parts)
        {
            for (int i = 0; i < used && !string.IsNullOrEmpty(value); i++)
            {
                if (parts[i] != null && parts[i].IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
