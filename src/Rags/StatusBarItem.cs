/*
 * Holds one status bar entry's name, its text, its width (100 by default) and its visibility (on
 * by default).
 */
using System;

namespace Rags
{
    [Serializable]
    public class StatusBarItem
    {
        public string Name = string.Empty;
        public string Text = string.Empty;
        public int Width = 100;
        public bool bVisisble = true;

        public string GetJSData()
        {
            return GameData.Js(this);
        }
    }
}
