/*
 * Holds a named entry with flags for which kinds of thing it applies to, flags for item
 * properties, an overwrite flag and its actions; ToString returns the name.
 */
using System;
using System.Collections;

namespace Rags
{
    [Serializable]
    public class QuickMenuItem
    {
        public string Name = string.Empty;
        public Guid UniqueID = Guid.NewGuid();
        public bool bObjects, bRooms, bPlayer, bCharacters;
        public bool bCarryable, bWearable, bContainer, bOpenable, bLockable, bEnterable, bReadable;
        public bool bOverwrite;
        public ArrayList Actions = new ArrayList();

        public override string ToString()
        {
            return Name;
        }
    }
}
