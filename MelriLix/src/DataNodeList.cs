/*
 * Reads *NODE rows into Node records holding a number and x, y, z coordinates, and diffs the
 * revised nodes against the original. The diff first refreshes the original copy. It then reports
 * revised nodes flagged Edit or New, plus copies of unmatched originals flagged Delete.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MelriLix
{
    /// <summary>
    /// Holder Class for *NODE
    /// </summary>
    public class DataNodeList : MsData<int, Node> 
    {
        public DataNodeList() 
        {
            _commandName = "*NODE";
        }

        public ArrayList DiffOfOrigAndRevisedNodeMS()
        {
            DeepCopy();

            ArrayList changes = new ArrayList();
            // tempL refers to the same dictionary as _original, so each Remove below also takes
            // the node out of _original.
            Dictionary<int, Node> tempL = _original;

            for (int i = 0; i < _revised.Count; i++)
            {
                Node node = _revised[i];
                if (tempL.Keys.Contains(node.iNo))
                {
                    if (node.CompareTo(tempL[node.iNo]) != 0)
                    {
                        node.Flag = MemberStatus.Edit;
                        changes.Add(node);
                    }
                    // Matched nodes are removed, leaving only the ones to report as deleted; a
                    // node whose CompareTo returns 0 is dropped without being reported.
                    tempL.Remove(node.iNo);
                }
                else
                {
                    node.Flag = MemberStatus.New;
                    changes.Add(node);
                }
            }

            if (tempL.Count != 0)
            {
                foreach (KeyValuePair<int, Node> n in tempL)
                {
                    Node node = new Node(n.Value);
                    node.Flag = MemberStatus.Delete;
                    changes.Add(node);
                }
            }

            return changes;
        }

        protected override bool DeepCopy()
        {
            // The copy is cleared and rebuilt from the original with every node flagged Original,
            // and the method always returns true.
            _originalCopy.Clear();
            if (_original.Count != 0)
            {
                foreach (KeyValuePair<int, Node> item in _original)
                {
                    Node node = new Node(item.Value);
                    node.Flag = MemberStatus.Original;
                    _originalCopy.Add(node.iNo, node);
                }
            }
            return true;
        }

        protected override Tuple<int, Node> GetItem(string row)
        {
            string[] columns = row.Split(',');
            Node node = new Node();
            node.iNo = int.Parse(columns[0].Trim());
            node.cx = double.Parse(columns[1].Trim(), CultureInfo.InvariantCulture);
            node.cy = double.Parse(columns[2].Trim(), CultureInfo.InvariantCulture);
            node.cz = double.Parse(columns[3].Trim(), CultureInfo.InvariantCulture);

            return Tuple.Create(node.iNo, node);
        }
    }

}
