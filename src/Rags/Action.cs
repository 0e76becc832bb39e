/*
 * Serializable named action holding its conditions and commands; GetXMLData appends GameData's XML
 * for the whole action to the caller's builder.
 */
using System;
using System.Collections;
using System.Text;

namespace Rags
{
    [Serializable]
    public class Action
    {
        public string Name = string.Empty;
        public ArrayList Conditions = new ArrayList();
        public ArrayList Commands = new ArrayList();

        public Action() { }
        public Action(string name) { Name = name; }
        public void GetXMLData(ref StringBuilder sb)
        {
            sb.Append(GameData.ToXml(this));
        }
    }
}
