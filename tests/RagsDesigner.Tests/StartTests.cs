/*
 * Starts the designer through the harness and checks that answering the new-game form with the
 * second option creates a two-room game, shown in both the rooms grid and the static
 * Form1.TheGame.
 */
using System.Windows.Forms;
using Xunit;

namespace RagsDesigner.Tests
{
    [Collection("Designer statics")]
    public class StartTests
    {
        [Fact]
        public void NewTwoRoomGameShowsBothRoomsInTheRoomsGrid()
        {
            using (Designer d = new Designer())
            {
                Assert.True(d.Form.Visible);
                // Queues an OK answer for the next form, with a callback that checks radioButton2
                // on the NewGameFrm before the answer is given.
                d.Answer(DialogResult.OK, f => ((NewGameFrm)f).radioButton2.Checked = true);
                d.Click("newToolStripMenuItem_Click");
                DataGridView rooms = d.Get<DataGridView>("dgvRoomList");
                Assert.Equal(new[] { "NewGameFrm" }, d.Shown);
                Assert.Equal(2, rooms.Rows.Count);
                Assert.Equal(2, Form1.TheGame.RoomList.Count);
                // The grid cell only has to begin with the room's name, so extra text after the
                // name in that cell still passes.
                Assert.StartsWith(((Rags.Room)Form1.TheGame.RoomList[1]).Name, (string)rooms.Rows[1].Cells[0].Value);
            }
        }
    }
}
