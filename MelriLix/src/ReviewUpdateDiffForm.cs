/*
 * Shows a Revit update diff as a checkable tree and, on OK, writes the user's choices back into
 * the member and level lists it was given. The elementDiff and storyDiff setters must be filled
 * before a tree is built, and doc must be set before Zoom is used. The tree has two layouts, one
 * node per member (BuildTreeView) or one group per kind of update (BuildTreeViewOrderByEdit),
 * chosen by the checkbox. The OK path reads whichever layout is on screen. Node names of the form
 * "index!tag" tie each node to a list position, and every handler parses that prefix. Zoom and
 * conflict navigation show and select the chosen member in the Revit document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
using System.Runtime.InteropServices;

namespace MelriLix
{
    public class ReviewUpdateDiffForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Revit element id of the member behind the selected node, or -1 when the selection maps
        /// to no existing Revit element. AfterSelect sets it, Zoomtobtn_Click reads it, and the
        /// Zoom button is enabled only while it is above -1.
        /// </summary>
        private int curEleId = -1;
        /// <summary>
        /// Holds MsElement items (every loop casts to MsElement). The number before "!" in an
        /// element node's name is an index into this list.
        /// </summary>
        private System.Collections.ArrayList m_elementDiff;
        /// <summary>
        /// Holds Story items, indexed by the number before "!" in a level node's name the same way
        /// as m_elementDiff.
        /// </summary>
        private System.Collections.ArrayList m_storyDiff;
        private UIDocument m_doc;
        /// <summary>
        /// True while select all or deselect all is setting checks. It makes
        /// updateDifftrv_AfterCheck return at once, so no expand, collapse or cascade happens
        /// during the bulk change.
        /// </summary>
        private bool settingup = false;
        private System.Windows.Forms.TreeView updateDifftrv;
        private System.Windows.Forms.Button acceptChangesbtn;
        private System.Windows.Forms.Button cancelbtn;
        private System.Windows.Forms.Button selectAllbtn;
        private System.Windows.Forms.Button deselectAllbtn;
        private System.Windows.Forms.Button Zoomtobtn;
        private System.Windows.Forms.Button prevConflict;
        private System.Windows.Forms.Button nextConflict;
        private System.Windows.Forms.CheckBox ChkGroupByEdit;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ReviewUpdateDiffForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends the member-grouped layout to the tree without clearing it first. The checkbox
        /// handler clears before calling it. Nodes[0] becomes the element root and Nodes[1] the
        /// level root, and the accept methods and navigation handlers index those two positions
        /// directly.
        /// </summary>
        public void BuildTreeView()
        {
            TreeNode mn = new TreeNode("Update Elements");
            updateDifftrv.Nodes.Add(mn);
            bool insertedConflict = false;

            if (m_elementDiff.Count > 0)
            {
                foreach (MsElement eleDiff in m_elementDiff)
                {
                    // The position in the list becomes the name prefix. For example, the third
                    // element gives node names starting "2!", which the other handlers parse back
                    // with int.Parse.
                    int iEle = m_elementDiff.IndexOf(eleDiff);
                    string sTreeValue = "";
                    if (eleDiff.Flag == MemberStatus.Edit)
                    {

                        sTreeValue = "Edit Existng Member ID " + eleDiff.RevitId;
                        TreeNode nd1 = mn.Nodes.Add(iEle + "!", sTreeValue);

                        // Each flagged kind of edit adds one child node. A non-empty Current value
                        // marks a conflict, and the label then gains " Conflict!". The conflict
                        // navigation handlers search node text for that word.
                        if (eleDiff.FlagEdit.Cord == true)
                        {
                            string szLabel = "Update Co-Ordinates";
                            if (eleDiff.Current.Shift != "")
                            {
                                szLabel = szLabel + " Conflict!";
                            }
                            // Named "<index>!Cord". SetUpdatesForGroupByMember recognises the kind
                            // only by the substring "Cord", "Sect" or "Ang" in this name.
                            TreeNode nodeCord = nd1.Nodes.Add(iEle + "!Cord", szLabel);

                            if (eleDiff.Current.Shift != "")
                            {
                                nodeCord.Nodes.Add(iEle + "!curCord", "Revit " + eleDiff.Current.Shift);
                                insertedConflict = true;
                            }
                            // The revised shift child is always added. On a conflict, the Revit
                            // current value is added before it, so the node then has two children.
                            nodeCord.Nodes.Add(iEle + "!orgCord", "RenleDor " + eleDiff.Revised.Shift);
                        }
                        if (eleDiff.FlagEdit.Section == true)
                        {
                            string szLabel = "Update Section";
                            // Section and rotation follow the same pattern as coordinates, but
                            // always show both the original and revised values, so they have two
                            // children, or three on a conflict.
                            if (eleDiff.Current.Section != "")
                            {
                                szLabel = szLabel + " Conflict!";
                            }
                            TreeNode nodeSection = nd1.Nodes.Add(iEle + "!Sect", szLabel);

                            if (eleDiff.Current.Section != "")
                            {
                                nodeSection.Nodes.Add(iEle + "!curSect", "Current: " + eleDiff.Current.Section);
                                insertedConflict = true;
                            }
                            nodeSection.Nodes.Add(iEle + "!orgSect", "Original: " + eleDiff.Original.Section);
                            nodeSection.Nodes.Add(iEle + "!revSect", "Revised:" + eleDiff.Revised.Section);

                        }
                        if (eleDiff.FlagEdit.Angle == true)
                        {
                            string szLabel = "Update Member Rotation";
                            if (eleDiff.Current.Angle != "")
                            {
                                szLabel = szLabel + " Conflict!";
                            }
                            TreeNode nodeAngle = nd1.Nodes.Add(iEle + "!Ang", szLabel);

                            if (eleDiff.Current.Angle != "")
                            {
                                nodeAngle.Nodes.Add(iEle + "!curAng", "Current: " + eleDiff.Current.Angle);
                                insertedConflict = true;
                            }
                            nodeAngle.Nodes.Add(iEle + "!orgAng", "Original: " + eleDiff.Original.Angle);
                            nodeAngle.Nodes.Add(iEle + "!revAng", "Revised:" + eleDiff.Revised.Angle);

                        }
                    }
                    else if (eleDiff.Flag == MemberStatus.New)
                    {
                        // A new member node gets no children and no Revit id in its text.
                        // Selecting it leaves curEleId at -1 because updateDifftrv_AfterSelect
                        // treats New members as not yet in Revit.
                        sTreeValue = "Create New Member";
                        mn.Nodes.Add(iEle + "!", sTreeValue);

                    }
                    else if (eleDiff.Flag == MemberStatus.Delete)
                    {
                        sTreeValue = "Delete Existng Member ID " + eleDiff.RevitId;
                        mn.Nodes.Add(iEle + "!", sTreeValue);

                    }
                }
            }
            TreeNode nodeLevels = new TreeNode("Update Levels");
            updateDifftrv.Nodes.Add(nodeLevels);

            if (m_storyDiff.Count > 0)
            {
                foreach (Story sDiff in m_storyDiff)
                {
                    int iStory = m_storyDiff.IndexOf(sDiff);
                    // Default text is the level name and its scaled elevation. "#.000" gives three
                    // decimals and no leading zero below one, so a scaled value of 0.25 shows
                    // ".250" and 3.5 shows "3.500".
                    String sText = " " + sDiff.sName.ToString() + " " + (sDiff.level * MSDataUnitSystem.Unit.LengthRatio).ToString("#.000");

                    if (sDiff.Flag == MemberStatus.Edit)
                    {
                        // For an edit the default text is replaced entirely, so neither name nor
                        // elevation appears. A non-empty CurLevelDescription marks a level
                        // conflict.
                        sText = "Edit Existing Level ID" + sDiff.revitID;

                        if (sDiff.CurLevelDescription != "")
                            sText = sText + " - Conflict!";

                        // Level edit nodes are named "<index>!lvl". SetLevelFlags uses only the
                        // number before "!", so the tag text does not matter there.
                        TreeNode nodeStoryEdit = nodeLevels.Nodes.Add(iStory + "!lvl", sText);
                        if (sDiff.CurLevelDescription != "")
                        {
                            nodeStoryEdit.Nodes.Add(iStory + "!curlvl", "Current: " + sDiff.CurLevelDescription);
                            insertedConflict = true;
                        }
                        nodeStoryEdit.Nodes.Add(iStory + "!orglvl", "Original: " + sDiff.OriginalLevelDescription);
                        nodeStoryEdit.Nodes.Add(iStory + "!revlvl", "Revised:" + sDiff.RevisedLevelDescription);
                    }
                    else if (sDiff.Flag == MemberStatus.New)
                    {
                        // New and Delete levels keep the name-and-elevation text after their
                        // prefix and have no child nodes.
                        sText = "Create New Level" + sText;
                        nodeLevels.Nodes.Add(iStory + "!", sText);
                    }
                    else if (sDiff.Flag == MemberStatus.Delete)
                    {
                        sText = "Delete Existng Level" + sText;
                        nodeLevels.Nodes.Add(iStory + "!", sText);
                    }
                }
            }
            // With no conflicts shown, both navigation buttons stay disabled. With no node
            // selected, the handlers below start from the element root.
            prevConflict.Enabled = insertedConflict;
            nextConflict.Enabled = insertedConflict;
            // Runs the select-all handler so every proposed change starts checked, meaning
            // accepted. The handler sets settingup, so AfterCheck does not expand, collapse or
            // cascade during it.
            selectAllbtn_Click(selectAllbtn, null);
            // Expanding is done here because the settingup guard stops AfterCheck from expanding
            // checked nodes while select all runs.
            updateDifftrv.ExpandAll();
        }

        /// <summary>
        /// Write-only. It stores the caller's ArrayList reference itself, so the Clear calls and
        /// flag changes made on OK act on the caller's list.
        /// </summary>
        public System.Collections.ArrayList elementDiff
        {
            set
            {
                this.m_elementDiff = value;
            }
        }

        /// <summary>
        /// Write-only. It stores the caller's reference the same way as elementDiff, so level
        /// choices made on OK land in the caller's list.
        /// </summary>
        public System.Collections.ArrayList storyDiff
        {
            set
            {
                this.m_storyDiff = value;
            }
        }

        /// <summary>
        /// The document is used only by Zoomtobtn_Click, to show the element and change the
        /// selection.
        /// </summary>
        public UIDocument doc
        {
            set
            {
                this.m_doc = value;
            }
        }

        /// <summary>
        /// Shows the element whose id is in curEleId, then adds it to the current Revit selection.
        /// The conflict navigation handlers call this directly with null arguments after changing
        /// the selected node.
        /// </summary>
        private void Zoomtobtn_Click(object sender, System.EventArgs e)
        {
            ElementId selEleId = new ElementId(curEleId);
            m_doc.ShowElements(selEleId);

            // The selection change is wrapped in a transaction named "Select" that is started and
            // committed here.
            Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(m_doc.Document);
            trans.Start("Select");

            // The existing selection is kept and the element is added to it. Repeated zooms
            // therefore grow the selection rather than replacing it.
            ICollection<ElementId> collection = m_doc.Selection.GetElementIds();

            collection.Add(selEleId);

            m_doc.Selection.SetElementIds(collection);
            trans.Commit();
        }

        /// <summary>
        /// Root nodes have no name, so they give -1 and disable Zoom. A named node under the element
        /// root resolves its index against m_elementDiff (a new member, not yet in Revit, gives
        /// -1); a level node's index is into m_storyDiff, so it gives -1 too.
        /// </summary>
        private void updateDifftrv_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            TreeNode nd = e.Node;
            string szName = nd.Name;
            TreeNode root = nd;
            while (root.Parent != null) root = root.Parent;

            // Takes the text before "!". For example, "4!curSect" gives "4". A name without "!" is
            // kept whole, and unnamed nodes such as roots and group headers give "".
            int indx = szName.IndexOf("!");

            string sind = szName;
            if (indx > -1)
            {
                sind = szName.Substring(0, indx);
            }

            if (sind != "" && root == updateDifftrv.Nodes[0])
            {
                int iEle = int.Parse(sind);
                MsElement eleDiff = (MsElement)m_elementDiff[iEle];
                // A New member has no Revit element yet, so it maps to -1 and Zoom stays disabled.
                curEleId = eleDiff.Flag == MemberStatus.New ? -1 : eleDiff.RevitId;
            }
            else
                curEleId = -1;

            Zoomtobtn.Enabled = curEleId > -1;
        }

        /// <summary>
        /// Handles a user check or uncheck. A checked node is expanded and an unchecked one is
        /// collapsed, then the new state may be pushed down to its children.
        /// </summary>
        private void updateDifftrv_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Skips everything while select all or deselect all is running.
            if (settingup) return;
            TreeNode curNode = e.Node;
            bool boolChecked = curNode.Checked;
            if (boolChecked)
                curNode.Expand();
            else
                curNode.Collapse();

            // Cascades only when there are at least two children. Each child assignment raises
            // AfterCheck again, so the cascade continues at every lower level that also has two or
            // more children. A node with a single child leaves that child unchanged.
            if (curNode.Nodes.Count > 1)
            {
                foreach (TreeNode subNode in curNode.Nodes)
                {
                    subNode.Checked = boolChecked;
                }
            }
        }

        private void acceptChangesbtn_Click(object sender, System.EventArgs e)
        {
            // The two apply methods read different tree shapes. This choice must match the layout
            // currently shown, which ChkGroupByEdit_CheckedChanged keeps in step with the
            // checkbox.
            if (this.ChkGroupByEdit.Checked)
            {
                SetUpdatesForGroupByEdit();
            }
            else
            {
                SetUpdatesForGroupByMember();
            }

            // OK is reported only after the lists have been updated. Cancel sets Cancel and
            // changes nothing.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Applies choices from the member-grouped tree. An unchecked member reverts to Original.
        /// For a member still marked Edit, each update child's check state sets the matching
        /// FlagEdit entry.
        /// </summary>
        private void SetUpdatesForGroupByMember()
        {
            // element node
            TreeNode mainElementNode = updateDifftrv.Nodes[0];
            // With the element root unchecked, the whole list is emptied, so no member change is
            // applied.
            if (mainElementNode.Checked == false)
            {
                m_elementDiff.Clear();
            }
            else
            {
                for (int i = 0; i < mainElementNode.Nodes.Count; i++)
                {
                    string szName = mainElementNode.Nodes[i].Name;
                    int indx = szName.IndexOf("!");
                    string sind = "";
                    if (indx > -1)
                    {
                        sind = szName.Substring(0, indx);
                    }
                    // Every direct child of the element root is named "<index>!" or "<index>!..."
                    // here, so the prefix is the list position.
                    int iEle = int.Parse(sind);
                    MsElement eleDiff = (MsElement)m_elementDiff[iEle];
                    // An unchecked member becomes Original. That also skips its update children,
                    // since they are read only while the flag is still Edit.
                    if (mainElementNode.Nodes[i].Checked == false)
                    {
                        eleDiff.Flag = MemberStatus.Original;
                    }
                    if (eleDiff.Flag == MemberStatus.Edit)
                    {
                        TreeNode updateNode = mainElementNode.Nodes[i];
                        for (int j = 0; j < updateNode.Nodes.Count; j++)
                        {
                            string sUpdate = updateNode.Nodes[j].Name;
                            // The update children are named "<index>!Cord", "<index>!Sect" or
                            // "<index>!Ang", and each name contains only one of the three tags.
                            if (sUpdate.Contains("Cord"))
                            {
                                eleDiff.FlagEdit.Cord = updateNode.Nodes[j].Checked;
                            }
                            else if (sUpdate.Contains("Ang"))
                            {
                                eleDiff.FlagEdit.Angle = updateNode.Nodes[j].Checked;
                            }
                            else if (sUpdate.Contains("Sect"))
                            {
                                eleDiff.FlagEdit.Section = updateNode.Nodes[j].Checked;
                            }
                        }
                    }
                    // Stores the element back at its own index after its flags have been changed.
                    m_elementDiff[iEle] = eleDiff;
                }
            }

            // level node
            TreeNode mainLevelNode = updateDifftrv.Nodes[1];
            // The level root follows the same rule: if it is unchecked, every level change is
            // dropped.
            if (mainLevelNode.Checked == false)
            {
                m_storyDiff.Clear();
            }
            else
            {
                SetLevelFlags(mainLevelNode);
            }
        }

        /// <summary>
        /// Applies choices from the update-grouped tree. It relies on BuildTreeViewOrderByEdit
        /// adding Coordinates, Sections and Angles as the first three children, in that order. New
        /// and Delete member nodes come after index 2; an unchecked one reverts to Original.
        /// </summary>
        private void SetUpdatesForGroupByEdit()
        {
            // edited type node
            TreeNode mainElementNode = updateDifftrv.Nodes[0];
            if (mainElementNode.Checked == false)
            {
                m_elementDiff.Clear();
            }
            else
            {
                // These fixed positions depend on BuildTreeViewOrderByEdit adding the three group
                // nodes before any member nodes.
                TreeNode coordinatesNode = mainElementNode.Nodes[0];
                TreeNode sectionsNode = mainElementNode.Nodes[1];
                TreeNode anglesNode = mainElementNode.Nodes[2];

                SetElementFlags(coordinatesNode);
                SetElementFlags(sectionsNode);
                SetElementFlags(anglesNode);

                // Example: with two edited members and one new member, the root has four children,
                // and the new member sits at index 3.
                for (int i = 3; i < mainElementNode.Nodes.Count; i++)
                {
                    if (mainElementNode.Nodes[i].Checked == false)
                    {
                        string szName = mainElementNode.Nodes[i].Name;
                        ((MsElement)m_elementDiff[int.Parse(szName.Substring(0, szName.IndexOf("!")))]).Flag = MemberStatus.Original;
                    }
                }
            }

            // level node
            TreeNode mainLevelNode = updateDifftrv.Nodes[1];
            if (mainLevelNode.Checked == false)
            {
                m_storyDiff.Clear();
            }
            else
            {
                SetLevelFlags(mainLevelNode);
            }
        }

        /// <summary>
        /// Walks one group node whose children are each one member's update of that kind, named
        /// "&lt;index&gt;!Cord", "&lt;index&gt;!Sect" or "&lt;index&gt;!Ang". Each child's own
        /// check state sets the matching FlagEdit entry.
        /// </summary>
        private void SetElementFlags(TreeNode parentNode)
        {
            for (int iMember = 0; iMember < parentNode.Nodes.Count; iMember++)
            {
                // node name contains information as integer then "!" then text
                // first parse off the integer
                string szName = parentNode.Nodes[iMember].Name;
                int indx = szName.IndexOf("!");
                string sind = "";
                if (indx > -1)
                {
                    sind = szName.Substring(0, indx);
                }
                int iEle = int.Parse(sind);

                // now we've got the integer, use it to retrieve the Element in question
                MsElement eleDiff = (MsElement)m_elementDiff[iEle];
                // Unchecking any single update reverts the whole member to Original. Later group
                // calls then skip that member, because its flag is no longer Edit.
                if (parentNode.Nodes[iMember].Checked == false)
                {
                    eleDiff.Flag = MemberStatus.Original;
                }
                if (eleDiff.Flag == MemberStatus.Edit)
                {
                    TreeNode updateNode = parentNode.Nodes[iMember];
                    // In this layout the tag is on the update node itself, not on a child, so its
                    // own Checked value is used.
                    if (updateNode.Name.Contains("Cord"))
                    {
                        eleDiff.FlagEdit.Cord = updateNode.Checked;
                    }
                    else if (updateNode.Name.Contains("Ang"))
                    {
                        eleDiff.FlagEdit.Angle = updateNode.Checked;
                    }
                    else if (updateNode.Name.Contains("Sect"))
                    {
                        eleDiff.FlagEdit.Section = updateNode.Checked;
                    }
                }
                m_elementDiff[iEle] = eleDiff;
            }
        }

        /// <summary>
        /// Reverts each unchecked level to Original and leaves checked levels with their Edit, New
        /// or Delete flag. It works for both layouts because only the index prefix is read.
        /// </summary>
        private void SetLevelFlags(TreeNode parentNode)
        {
            for (int iLevel = 0; iLevel < parentNode.Nodes.Count; iLevel++)
            {
                // node name contains information as integer then "!" then text
                // first parse off the integer
                string szName = parentNode.Nodes[iLevel].Name;

                int indx = szName.IndexOf("!");
                string sind = "";
                if (indx > -1)
                {
                    sind = szName.Substring(0, indx);
                }

                // now we've got the integer, use it to retrieve the Story in question
                int iStory = int.Parse(sind);
                Story storyDiff = (Story)m_storyDiff[iStory];
                // Only the top status changes here. Level child nodes such as "!curlvl" are never
                // read.
                if (parentNode.Nodes[iLevel].Checked == false)
                {
                    storyDiff.Flag = MemberStatus.Original;
                }
                m_storyDiff[iStory] = storyDiff;
            }
        }

        /// <summary>
        /// Closes without touching either list, so the caller's data keeps the flags it had when
        /// the form opened.
        /// </summary>
        private void cancelbtn_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Checks nodes down to three levels: the roots, their children and their grandchildren.
        /// Deeper nodes keep their state. With settingup raised, no AfterCheck cascade or expand
        /// happens.
        /// </summary>
        private void selectAllbtn_Click(object sender, System.EventArgs e)
        {
            settingup = true;
            for (int i = 0; i < updateDifftrv.Nodes.Count; i++)
            {
                TreeNode curNode = updateDifftrv.Nodes[i];
                curNode.Checked = true;
                if (curNode.Nodes.Count > 0)
                {
                    for (int j = 0; j < curNode.Nodes.Count; j++)
                    {
                        TreeNode childnode = curNode.Nodes[j];
                        childnode.Checked = true;

                        if (childnode.Nodes.Count > 0)
                        {
                            for (int k = 0; k < childnode.Nodes.Count; k++)
                            {
                                TreeNode grandChildnode = childnode.Nodes[k];
                                grandChildnode.Checked = true;
                            }
                        }

                    }
                }
            }
            settingup = false;
        }

        /// <summary>
        /// Mirror of select all, clearing checks down to the same three levels under the same
        /// settingup guard.
        /// </summary>
        private void deselectAllbtn_Click(object sender, System.EventArgs e)
        {
            settingup = true;
            for (int i = 0; i < updateDifftrv.Nodes.Count; i++)
            {
                TreeNode curNode = updateDifftrv.Nodes[i];
                curNode.Checked = false;
                if (curNode.Nodes.Count > 0)
                {
                    for (int j = 0; j < curNode.Nodes.Count; j++)
                    {
                        TreeNode childnode = curNode.Nodes[j];
                        childnode.Checked = false;

                        if (childnode.Nodes.Count > 0)
                        {
                            for (int k = 0; k < childnode.Nodes.Count; k++)
                            {
                                TreeNode grandChildnode = childnode.Nodes[k];
                                grandChildnode.Checked = false;
                            }
                        }
                    }
                }
            }
            settingup = false;
        }

        /// <summary>
        /// Native SendMessage, declared to pass a TVITEM by reference so a single tree item's state
        /// can be changed directly.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref TVITEM lParam);

        /// <summary>
        /// Mirrors the native TVITEM layout field for field. Sequential layout keeps that order,
        /// which the native control reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }
        /// <summary>
        /// TVIF_STATE marks only state and stateMask as valid. TVIS_STATEIMAGEMASK limits the
        /// change to the state-image bits, which is where a checkbox image lives.
        /// </summary>
        private const int TVIF_STATE = 0x8;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        /// <summary>
        /// TV_FIRST + 63 is the Unicode form of TVM_SETITEM, which matches the CharSet.Auto
        /// marshalling of the struct's text field.
        /// </summary>
        private const int TVM_SETITEM = TV_FIRST + 63;
        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Lets the Form base class release the window and the controls added in
            // InitializeComponent.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.updateDifftrv = new System.Windows.Forms.TreeView();
            this.acceptChangesbtn = new System.Windows.Forms.Button();
            this.cancelbtn = new System.Windows.Forms.Button();
            this.selectAllbtn = new System.Windows.Forms.Button();
            this.deselectAllbtn = new System.Windows.Forms.Button();
            this.Zoomtobtn = new System.Windows.Forms.Button();
            this.prevConflict = new System.Windows.Forms.Button();
            this.nextConflict = new System.Windows.Forms.Button();
            this.ChkGroupByEdit = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // updateDifftrv
            // 
            this.updateDifftrv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.updateDifftrv.CheckBoxes = true;
            this.updateDifftrv.Location = new System.Drawing.Point(10, 10);
            this.updateDifftrv.Name = "updateDifftrv";
            this.updateDifftrv.Size = new System.Drawing.Size(455, 320);
            this.updateDifftrv.TabIndex = 0;
            this.updateDifftrv.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.updateDifftrv_AfterCheck);
            this.updateDifftrv.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.updateDifftrv_AfterSelect);
            // 
            // acceptChangesbtn
            // 
            this.acceptChangesbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.acceptChangesbtn.Location = new System.Drawing.Point(285, 386);
            this.acceptChangesbtn.Name = "acceptChangesbtn";
            this.acceptChangesbtn.Size = new System.Drawing.Size(87, 26);
            this.acceptChangesbtn.TabIndex = 1;
            this.acceptChangesbtn.Text = "O.K.";
            this.acceptChangesbtn.UseVisualStyleBackColor = true;
            this.acceptChangesbtn.Click += new System.EventHandler(this.acceptChangesbtn_Click);
            // 
            // cancelbtn
            // 
            this.cancelbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelbtn.Location = new System.Drawing.Point(378, 386);
            this.cancelbtn.Name = "cancelbtn";
            this.cancelbtn.Size = new System.Drawing.Size(87, 26);
            this.cancelbtn.TabIndex = 2;
            this.cancelbtn.Text = "Cancel";
            this.cancelbtn.UseVisualStyleBackColor = true;
            this.cancelbtn.Click += new System.EventHandler(this.cancelbtn_Click);
            // 
            // selectAllbtn
            // 
            this.selectAllbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.selectAllbtn.Location = new System.Drawing.Point(10, 368);
            this.selectAllbtn.Name = "selectAllbtn";
            this.selectAllbtn.Size = new System.Drawing.Size(87, 26);
            this.selectAllbtn.TabIndex = 3;
            this.selectAllbtn.Text = "Select All";
            this.selectAllbtn.UseVisualStyleBackColor = true;
            this.selectAllbtn.Click += new System.EventHandler(this.selectAllbtn_Click);
            // 
            // deselectAllbtn
            // 
            this.deselectAllbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deselectAllbtn.Location = new System.Drawing.Point(103, 368);
            this.deselectAllbtn.Name = "deselectAllbtn";
            this.deselectAllbtn.Size = new System.Drawing.Size(87, 26);
            this.deselectAllbtn.TabIndex = 4;
            this.deselectAllbtn.Text = "Deselect All";
            this.deselectAllbtn.UseVisualStyleBackColor = true;
            this.deselectAllbtn.Click += new System.EventHandler(this.deselectAllbtn_Click);
            // 
            // Zoomtobtn
            // 
            this.Zoomtobtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Zoomtobtn.Enabled = false;
            this.Zoomtobtn.Location = new System.Drawing.Point(10, 336);
            this.Zoomtobtn.Name = "Zoomtobtn";
            this.Zoomtobtn.Size = new System.Drawing.Size(180, 26);
            this.Zoomtobtn.TabIndex = 5;
            this.Zoomtobtn.Text = "Zoom to Selected";
            this.Zoomtobtn.UseVisualStyleBackColor = true;
            this.Zoomtobtn.Click += new System.EventHandler(this.Zoomtobtn_Click);
            // 
            // prevConflict
            // 
            this.prevConflict.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.prevConflict.Enabled = false;
            this.prevConflict.Location = new System.Drawing.Point(225, 337);
            this.prevConflict.Name = "prevConflict";
            this.prevConflict.Size = new System.Drawing.Size(117, 25);
            this.prevConflict.TabIndex = 6;
            this.prevConflict.Text = "<< Previous Conflict";
            this.prevConflict.UseVisualStyleBackColor = true;
            this.prevConflict.Click += new System.EventHandler(this.prevConflict_Click);
            // 
            // nextConflict
            // 
            this.nextConflict.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nextConflict.Enabled = false;
            this.nextConflict.Location = new System.Drawing.Point(348, 337);
            this.nextConflict.Name = "nextConflict";
            this.nextConflict.Size = new System.Drawing.Size(117, 25);
            this.nextConflict.TabIndex = 7;
            this.nextConflict.Text = "Next Conflict >>";
            this.nextConflict.UseVisualStyleBackColor = true;
            this.nextConflict.Click += new System.EventHandler(this.nextConflict_Click);
            // 
            // ChkGroupByEdit
            // 
            this.ChkGroupByEdit.AutoSize = true;
            this.ChkGroupByEdit.Location = new System.Drawing.Point(12, 400);
            this.ChkGroupByEdit.Name = "ChkGroupByEdit";
            this.ChkGroupByEdit.Size = new System.Drawing.Size(105, 17);
            this.ChkGroupByEdit.TabIndex = 8;
            this.ChkGroupByEdit.Text = "Group by update";
            this.ChkGroupByEdit.UseVisualStyleBackColor = true;
            this.ChkGroupByEdit.CheckedChanged += new System.EventHandler(this.ChkGroupByEdit_CheckedChanged);
            // 
            // ReviewUpdateDiffForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(477, 424);
            this.Controls.Add(this.ChkGroupByEdit);
            this.Controls.Add(this.nextConflict);
            this.Controls.Add(this.prevConflict);
            this.Controls.Add(this.Zoomtobtn);
            this.Controls.Add(this.deselectAllbtn);
            this.Controls.Add(this.selectAllbtn);
            this.Controls.Add(this.cancelbtn);
            this.Controls.Add(this.acceptChangesbtn);
            this.Controls.Add(this.updateDifftrv);
            this.Name = "ReviewUpdateDiffForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Review Update Changes";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        /// <summary>
        /// Moves to the nearest conflict in a member with a lower list index than the selected
        /// node. Conflicts are compared by member index, so several conflicts in one member count
        /// as one stop. No selection, or one with no "!", counts as index 0.
        /// </summary>
        private void prevConflict_Click(object sender, EventArgs e)
        {
            // With no selection, the element root is used. Its name has no "!", so selInd stays 0
            // and no member index is lower, so nothing is selected.
            TreeNode curSelection = updateDifftrv.SelectedNode ?? updateDifftrv.Nodes[0];
            string szName = curSelection.Name;
            string nodeText;
            int indx = szName.IndexOf("!");
            string sind = "";
            int selInd = 0;
            if (indx > -1)
            {
                sind = szName.Substring(0, indx);
                selInd = int.Parse(sind);
            }

            TreeNode mainElementNode = updateDifftrv.Nodes[0];
            // Scans members from last to first, so the first match found is the highest member
            // index below the selection.
            for (int i = mainElementNode.Nodes.Count - 1; i >= 0; i--)
            {
                TreeNode updateNode = mainElementNode.Nodes[i];
                if (updateNode.Nodes.Count > 0)
                {
                    for (int j = 0; j < updateNode.Nodes.Count;j++)
                    {
                        nodeText = updateNode.Nodes[j].Text;
                        szName = updateNode.Nodes[j].Name;
                        // Matches the " Conflict!" text that BuildTreeView puts on update nodes,
                        // which sit two levels under the element root.
                        if(nodeText.Contains("Conflict"))
                        {
                            indx = szName.IndexOf("!");
                            sind = "";
                            if (indx > -1)
                            {
                                sind = szName.Substring(0, indx);
                            }
                            int iEle = int.Parse(sind);
                            // Example: with conflicts on members 2, 5 and 7 and "5!curCord"
                            // selected, selInd is 5. Members 7 and 5 fail the test, and member 2
                            // is selected.
                            if (iEle < selInd)
                            {
                                // Only the node selected when the click started is reset to white.
                                // Any other yellow node stays yellow.
                                curSelection.BackColor = System.Drawing.Color.White;
                                curSelection = updateNode.Nodes[j];
                                // Assigning SelectedNode raises AfterSelect, which updates
                                // curEleId before the zoom call below uses it.
                                updateDifftrv.SelectedNode = curSelection;
                                Zoomtobtn_Click(null, null);
                                curSelection.BackColor = System.Drawing.Color.Yellow;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forward counterpart of prevConflict_Click. It jumps to the first conflict in a member
        /// whose index is strictly greater than that of the selected node.
        /// </summary>
        private void nextConflict_Click(object sender, EventArgs e)
        {
            TreeNode curSelection = updateDifftrv.SelectedNode ?? updateDifftrv.Nodes[0];
            string szName = curSelection.Name;
            string nodeText;
            int indx = szName.IndexOf("!");
            string sind = "";
            int selInd = 0;
            if (indx > -1)
            {
                sind = szName.Substring(0, indx);
                selInd = int.Parse(sind);
            }

            TreeNode mainElementNode = updateDifftrv.Nodes[0];
            // Scans members from first to last, so the first match is the lowest member index
            // above the selection.
            for (int i = 0; i < mainElementNode.Nodes.Count; i++)
            {
                TreeNode updateNode = mainElementNode.Nodes[i];
                if (updateNode.Nodes.Count > 0)
                {
                    for (int j = 0; j < updateNode.Nodes.Count; j++)
                    {
                        nodeText = updateNode.Nodes[j].Text;
                        szName = updateNode.Nodes[j].Name;
                        if (nodeText.Contains("Conflict"))
                        {
                            indx = szName.IndexOf("!");
                            sind = "";
                            if (indx > -1)
                            {
                                sind = szName.Substring(0, indx);
                            }
                            int iEle = int.Parse(sind);
                            // Example: with conflicts on members 2, 5 and 7 and a "5!" node
                            // selected, member 7 is chosen. With 7 selected, no index is greater
                            // and nothing changes.
                            if (iEle > selInd)
                            {
                                curSelection.BackColor = System.Drawing.Color.White;
                                curSelection = updateNode.Nodes[j];
                                curSelection.BackColor = System.Drawing.Color.Yellow;
                                // Selecting raises AfterSelect, which sets curEleId for the zoom
                                // that follows.
                                updateDifftrv.SelectedNode = curSelection;
                                Zoomtobtn_Click(null, null);
                                return;
                            }
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Rebuilds the tree in the layout the checkbox now asks for. Both builders end by checking
        /// every node, so checks made before the switch are lost.
        /// </summary>
        private void ChkGroupByEdit_CheckedChanged(object sender, EventArgs e)
        {
            // Suspends redrawing while the nodes are cleared and re-added, so the tree is
            // repainted once at the end.
            updateDifftrv.BeginUpdate();
            updateDifftrv.Nodes.Clear();
            if (ChkGroupByEdit.Checked)
            {
                BuildTreeViewOrderByEdit();
            }
            else
            {
                BuildTreeView();
            }
            updateDifftrv.EndUpdate();
        }

        /// <summary>
        /// Builds the layout grouped by kind of update. Under the element root come the coordinate,
        /// section and angle groups, then New and Delete member nodes, with levels under the second
        /// root.
        /// </summary>
        private void BuildTreeViewOrderByEdit()
        {
            TreeNode parentElementNode = new TreeNode("Update Elements");
            updateDifftrv.Nodes.Add(parentElementNode);

            // The three groups are always added, even when empty, because SetUpdatesForGroupByEdit
            // reads them at fixed positions 0, 1 and 2.
            TreeNode coordinatesNode = new TreeNode("Update Coordinates");
            TreeNode sectionsNode = new TreeNode("Update Sections");
            TreeNode anglesNode = new TreeNode("Update Angles");
            parentElementNode.Nodes.Add(coordinatesNode);
            parentElementNode.Nodes.Add(sectionsNode);
            parentElementNode.Nodes.Add(anglesNode);

            if (m_elementDiff.Count > 0)
            {
                foreach (MsElement eleDiff in m_elementDiff)
                {
                    int iEle = m_elementDiff.IndexOf(eleDiff);
                    if (eleDiff.Flag == MemberStatus.Edit)
                    {
                        if (eleDiff.FlagEdit.Cord == true)
                        {
                            TreeNode updateNode = coordinatesNode.Nodes.Add(iEle + "!Cord", $"Update Coordinates: Member Id {eleDiff.RevitId}");
                            // Here a coordinate conflict is detected with IsNullOrWhiteSpace, so a
                            // value made only of spaces does not count as a conflict.
                            if (!string.IsNullOrWhiteSpace(eleDiff.Current.Shift))
                            {
                                updateNode.Nodes.Add(iEle + "!curCord", "Revit " + eleDiff.Current.Shift);
                                // The value rows lose their checkboxes, so only the update node
                                // itself can be toggled. Nodes[0] and Nodes[1] are the children
                                // added just above.
                                HideCheckBox(updateDifftrv, updateNode.Nodes[0]);

                                updateNode.Nodes.Add(iEle + "!orgCord", "RenleDor " + eleDiff.Revised.Shift);
                                HideCheckBox(updateDifftrv, updateNode.Nodes[1]);
                            }
                            else
                            {
                                updateNode.Nodes.Add(iEle + "!orgCord", "RenleDor " + eleDiff.Revised.Shift);
                                HideCheckBox(updateDifftrv, updateNode.Nodes[0]);
                            }
                        }
                        if (eleDiff.FlagEdit.Section == true)
                        {
                            // A section update always gets current, original and revised rows,
                            // whether or not there is a conflict, and all three have their
                            // checkboxes hidden.
                            TreeNode updateNode = sectionsNode.Nodes.Add(iEle + "!Sect", $"Update Section: Member Id {eleDiff.RevitId}");
                            updateNode.Nodes.Add(iEle + "!curSect", "Current: " + eleDiff.Current.Section);
                            updateNode.Nodes.Add(iEle + "!orgSect", "Original: " + eleDiff.Original.Section);
                            updateNode.Nodes.Add(iEle + "!revSect", "Revised: " + eleDiff.Revised.Section);
                            HideCheckBox(updateDifftrv, updateNode.Nodes[0]);
                            HideCheckBox(updateDifftrv, updateNode.Nodes[1]);
                            HideCheckBox(updateDifftrv, updateNode.Nodes[2]);
                        }
                        if (eleDiff.FlagEdit.Angle == true)
                        {
                            // A rotation update gets a single node with no value rows under it.
                            TreeNode updateNode = anglesNode.Nodes.Add(iEle + "!Ang", $"Update Rotation: Member Id {eleDiff.RevitId}");
                        }
                    }
                    else if (eleDiff.Flag == MemberStatus.New)
                    {
                        // New and Delete members are named "<index>!" and placed after the three
                        // groups, where SetUpdatesForGroupByEdit reads them from index 3 on.
                        string szTreeValue = "Create New Member ID " + eleDiff.RevitId;
                        parentElementNode.Nodes.Add(iEle + "!", szTreeValue);
                    }
                    else if (eleDiff.Flag == MemberStatus.Delete)
                    {
                        string szTreeValue = "Delete Existing Member ID " + eleDiff.RevitId;
                        parentElementNode.Nodes.Add(iEle + "!", szTreeValue);
                    }
                }
            }

            TreeNode parentLevelNode = new TreeNode("Update Levels");
            updateDifftrv.Nodes.Add(parentLevelNode);

            if (m_storyDiff.Count > 0)
            {
                foreach (Story sDiff in m_storyDiff)
                {
                    int iStory = m_storyDiff.IndexOf(sDiff);
                    string szText = "";

                    if (sDiff.Flag == MemberStatus.Edit)
                    {
                        szText = "Edit Existing Level ID " + sDiff.revitID;

                        if (sDiff.CurLevelDescription != "")
                            szText += "- Conflict!";

                        // Every level node in this layout is named "<index>!level", and
                        // SetLevelFlags reads only the prefix.
                        TreeNode updateNode = parentLevelNode.Nodes.Add(iStory + "!level", szText);
                        if (sDiff.CurLevelDescription != "")
                        {
                            updateNode.Nodes.Add(iStory + "!curlevel", "Current: " + sDiff.CurLevelDescription);
                        }
                        updateNode.Nodes.Add(iStory + "!orglevel", "Original: " + sDiff.OriginalLevelDescription);
                        updateNode.Nodes.Add(iStory + "!revlevel", "Revised: " + sDiff.RevisedLevelDescription);
                    }
                    else if (sDiff.Flag == MemberStatus.New)
                    {
                        szText = "Create New Level " + sDiff.RevisedLevelDescription;
                        parentLevelNode.Nodes.Add(iStory + "!level", szText);
                    }
                    else if (sDiff.Flag == MemberStatus.Delete)
                    {
                        szText = "Delete Existing Level ID " + sDiff.revitID;
                        parentLevelNode.Nodes.Add(iStory + "!level", szText);
                    }
                }
            }

            // Starts with every change accepted. This builder does not change the Enabled state of
            // the conflict buttons, so they keep whatever BuildTreeView last set.
            selectAllbtn_Click(selectAllbtn, null);
            updateDifftrv.ExpandAll();
            // Scrolls the view back to the element root after ExpandAll has expanded every node.
            updateDifftrv.Nodes[0].EnsureVisible();
        }

        /// <summary>
        /// Removes the checkbox drawn for one node by setting that item's state-image index to 0,
        /// which means no state image. The node's Checked property is still there; it is just not
        /// shown.
        /// </summary>
        private void HideCheckBox(TreeView tvw, TreeNode node)
        {
            TVITEM tvi = new TVITEM();
            // Uses the node's native item handle; each call here comes after the node has been
            // added to tvw.
            tvi.hItem = node.Handle;
            tvi.mask = TVIF_STATE;
            tvi.stateMask = TVIS_STATEIMAGEMASK;
            // With stateMask limited to the state-image bits, a state of 0 changes only that image
            // and leaves other item states, such as selected or expanded, as they were.
            tvi.state = 0;
            SendMessage(tvw.Handle, TVM_SETITEM, IntPtr.Zero, ref tvi);
        }
    }
}
