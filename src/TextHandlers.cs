/*
 * Fills the two lists of an insert-variable dialog. One list gets a [v:name] token for each game
 * variable. The other gets custom-property tokens for the player, then rooms, items, characters,
 * timers and variables, in that order.
 */
using System.Collections.Generic;
using Rags;

namespace RagsDesigner
{
    /// <summary>Fills the insert-variable dialog with the tokens Game.PerformTextReplacements resolves.</summary>
    public static class TextHandlers
    {
        public static void PopulateVariableMenu(ref InsertVariableFrm frm, ref Game game)
        {
            // Both lists are cleared first, so a second call rebuilds them instead of appending.
            frm.lbVariables.Items.Clear();
            frm.lbCustProp.Items.Clear();
            foreach (GameVariable variable in game.VariableList)
            {
                frm.lbVariables.Items.Add("[v:" + variable.varname + "]");
            }
            AddProperties(frm, "player", game.ThePlayer.CustomProperties);
            foreach (Room room in game.RoomList) AddProperties(frm, "room", room.CustomProperties);
            foreach (GameObject gameObject in game.ObjectList) AddProperties(frm, "item", gameObject.CustomProperties);
            foreach (Character character in game.CharacterList) AddProperties(frm, "char", character.CustomProperties);
            foreach (Rags.Timer timer in game.TimerList) AddProperties(frm, "timer", timer.CustomProperties);
            // A variable's own custom properties use the v kind, as [v.cp:name].
            foreach (GameVariable variable in game.VariableList) AddProperties(frm, "v", variable.CustomProperties);
        }

        private static void AddProperties(InsertVariableFrm frm, string kind, List<CustomProperty> properties)
        {
            foreach (CustomProperty property in properties)
            {
                string token = "[" + kind + ".cp:" + property.Name + "]";
                // Each token is added once, so two rooms that both have a property Lit give a
                // single [room.cp:Lit].
                if (!frm.lbCustProp.Items.Contains(token)) frm.lbCustProp.Items.Add(token);
            }
        }
    }
}
