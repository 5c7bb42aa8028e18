using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelriLix;
using Revit.MS;
using Xunit;

namespace Tests.UpdateFromLink
{
    /// <summary>The update's review window, given its lists as the update gives them, and used as a user would.</summary>
    public class ReviewFormTests
    {
        static void List(TreeNodeCollection nodes, List<string> listed)
        {
            foreach (TreeNode node in nodes)
            {
                listed.Add(node.Text);
                List(node.Nodes, listed);
            }
        }

        [Fact]
        public void GroupedViewRejectsNewAndDeletedItemsAndZoomOrConflictStepsNeedNoMember()
        {
            // the update's file in kN and m
            string[] unit = { "*UNIT", "   kN, m" };
            var units = new MSDataUnitSystem();
            units.PopulateOriginal(ref unit);
            units.PopulateRevised(ref unit);
            Document doc = new Autodesk.Revit.ApplicationServices.Application().NewProjectDocument();
            int level = new FilteredElementCollector(doc).OfClass(typeof(Level)).First().Id.IntegerValue;
            var moved = new MsElement { RevitId = 501, Flag = MemberStatus.Edit };
            moved.FlagEdit.Cord = true;
            moved.Current.Shift = "(0, 0, 4) - (6, 0, 4)";
            moved.Revised.Shift = "(0, 1, 4) - (6, 1, 4)";
            var elements = new ArrayList { moved, new MsElement { RevitId = 9005, Flag = MemberStatus.New }, new MsElement { RevitId = 502, Flag = MemberStatus.Delete } };
            var stories = new ArrayList { new Story("Level 1", 0, true, level) { Flag = MemberStatus.Delete } };
            var selection = new UIDocument(doc).Selection;
            using (var form = new ReviewUpdateDiffForm { elementDiff = elements, storyDiff = stories, doc = new UIDocument(doc) })
            {
                form.BuildTreeView();
                form.Show();
                Button Button(string text) => Modal.All(form).OfType<Button>().Single(b => b.Text == text);
                TreeView tree = Modal.All(form).OfType<TreeView>().Single();

                // a new member, then a level, selected: no member in the model to zoom to
                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                Button("Zoom to Selected").PerformClick();
                tree.SelectedNode = tree.Nodes[1].Nodes[0];
                Button("Zoom to Selected").PerformClick();
                Assert.Empty(selection.GetElementIds());

                // grouped by update: the rebuilt tree has no node selected (Windows' tree drops the
                // selection with its nodes; Mono's keeps the removed node)
                Modal.All(form).OfType<CheckBox>().Single().Checked = true;
                tree.SelectedNode = null;
                Button("Next Conflict >>").PerformClick();
                Button("<< Previous Conflict").PerformClick();
                var listed = new List<string>();
                List(tree.Nodes, listed);
                Assert.Equal(new[]
                {
                    "Update Elements", "Update Coordinates", "Update Coordinates: Member Id 501", "Revit (0, 0, 4) - (6, 0, 4)", "RenleDor (0, 1, 4) - (6, 1, 4)",
                    "Update Sections", "Update Angles", "Create New Member ID 9005", "Delete Existing Member ID 502",
                    "Update Levels", $"Delete Existing Level ID {level}",
                }, listed);
                // the new and deleted member and the deleted level rejected
                tree.Nodes[0].Nodes[3].Checked = tree.Nodes[0].Nodes[4].Checked = tree.Nodes[1].Nodes[0].Checked = false;
                Button("O.K.").PerformClick();
            }
            Assert.Equal(new[] { MemberStatus.Edit, MemberStatus.Original, MemberStatus.Original }, elements.Cast<MsElement>().Select(e => e.Flag).ToArray());
            Assert.Equal(MemberStatus.Original, ((Story)stories[0]).Flag);
        }
    }
}
