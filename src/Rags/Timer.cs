/*
 * Holds one game timer's settings: its name, whether it always runs or runs on demand, its length,
 * restart, active and live flags, a seconds value that starts at 1, custom properties and actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rags
{
    [Serializable]
    public class Timer
    {
        public enum TimerType { RunAlways = 0, RunOnDemand }

        public string Name = string.Empty;
        public TimerType TType = TimerType.RunAlways;
        public int Length;
        public bool Restart;
        public bool Active;
        public bool LiveTimer;
        public int TimerSeconds = 1;
        public List<CustomProperty> CustomProperties = new List<CustomProperty>();
        public ArrayList Actions = new ArrayList();

        public string GetJSData()
        {
            return GameData.Js(this);
        }
    }
}
