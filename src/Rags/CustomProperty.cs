/*
 * Serializable name/value pair used as a custom property on game entities; both values are plain
 * strings set by the constructor.
 */
using System;

namespace Rags
{
    [Serializable]
    public class CustomProperty
    {
        public string Name;
        public string Value;

        public CustomProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
