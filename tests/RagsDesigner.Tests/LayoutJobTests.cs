/*
 * Checks the designer's side-panel trees and drag targets. The first test selects each tab in turn
 * to confirm both trees stay visible, then sends a synthetic drag to each list and picture control
 * to see which tree's marker it accepts. The second test drops the object tree's marker on the
 * contents list and checks that the object picked in the dialog moves into the selected container.
 */
using System.Reflection;
using System.Windows.Forms;
using Rags;
using Xunit;

namespace RagsDesigner.Tests
{
    /// <summary>The object and media trees sit in the side panel, and their drags land on the tabs' lists and pictures.</summary>
    [Collection("Designer statics")]
    public class LayoutJobTests
    {
        /// <summary>
        /// Calls the protected OnDragEnter and then OnDragOver through reflection, because they
        /// cannot be called from outside the control. It returns the Effect the target's handlers
        /// left; the args start at None, so None means neither handler accepted the data.
        /// </summary>
        private static DragDropEffects DragOver(Control target, string marker)
        {
            DragEventArgs e = new DragEventArgs(new DataObject(marker), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            // Both events share one args object, so a handler that runs in DragEnter and is not
            // undone in DragOver still shows in the result.
            foreach (string raise in new[] { "OnDragEnter", "OnDragOver" })
            {
                typeof(Control).GetMethod(raise, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { e });
            }
            return e.Effect;
        }

        [Fact]
        public void TreesShowOnEveryTabAndEachDropTargetTakesOnlyItsTreesMarker()
        {
            using (Designer d = new Designer())
            {
                TabControl tabs = d.Get<TabControl>("tabControl1");
                for (int i = 0; i < tabs.TabCount; i++)
                {
                    tabs.SelectedIndex = i;
                    // Pumps messages so the tab switch is fully processed before the trees'
                    // visibility is read.
                    Application.DoEvents();
                    Assert.True(d.Get<TreeView>("tvItems").Visible && d.Get<TreeView>("tvMedia").Visible, tabs.TabPages[i].Text);
                }
                foreach (string target in new[] { "lbRoomObjects", "lbPlayerInventory", "lbCharacterInventory", "lbContainedObjects" })
                {
                    // The object lists must accept the object tree's marker and refuse the media
                    // marker; the picture controls below are checked the other way round.
                    Assert.NotEqual(DragDropEffects.None, DragOver(d.Get<Control>(target), "tvItems"));
                    Assert.Equal(DragDropEffects.None, DragOver(d.Get<Control>(target), "tvNode"));
                }
                foreach (string target in new[] { "picRoom", "PicturePanel", "cbPicList", "PlayerPic", "PlayerPortraitPanel" })
                {
                    Assert.NotEqual(DragDropEffects.None, DragOver(d.Get<Control>(target), "tvNode"));
                    Assert.Equal(DragDropEffects.None, DragOver(d.Get<Control>(target), "tvItems"));
                }
            }
        }

        [Fact]
        public void DroppingOnTheContainersContentsAddsTheChosenObjects()
        {
            using (Designer d = new Designer())
            {
                // Two names are given and then two adds run, so box ends up at index 0 and lamp at
                // index 1 of the object list.
                d.Name("box").Name("lamp");
                d.Click("button1_Click");
                d.Click("button1_Click");
                TreeView items = d.Get<TreeView>("tvItems");
                items.SelectedNode = items.Nodes.Find("box", true)[0];
                GameObject box = (GameObject)items.SelectedNode.Tag;
                // The drop opens a selection dialog, which is answered OK with its first entry
                // chosen; the asserts expect that entry to be lamp.
                d.Answer(DialogResult.OK, f => ((SelectObjectsFrm)f).lbObjectsToAdd.SelectedIndex = 0);
                d.Call("lbContainedObjects_DragDrop", null, new DragEventArgs(new DataObject("tvItems"), 0, 0, 0, DragDropEffects.All, DragDropEffects.Move));
                GameObject lamp = (GameObject)Form1.TheGame.ObjectList[1];
                // The last form shown must be the selection dialog, which shows the drop went
                // through it.
                Assert.Equal("SelectObjectsFrm", d.Shown[d.Shown.Count - 1]);
                Assert.Equal(GameObject.LocationType.Object, lamp.locationtype);
                Assert.Equal(box.UniqueIdentifier.ToString(), lamp.locationname);
                Assert.Equal("lamp", d.Get<ListBox>("lbContainedObjects").Items[0].ToString());
            }
        }
    }
}
