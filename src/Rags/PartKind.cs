namespace Rags
{
    /// <summary>What one value of a command or condition names.</summary>
    public enum PartKind { Text, Room, Object, Character, Variable, Direction, Bool, Value }
}
