/*
 * Parses *ELEMENT rows into MsElement records and tracks which section ids they use. Each row
 * first yields an id, a material, a section and two node numbers; its type column then picks a
 * branch. Curved beams read colon-separated start, mid and end points, and beams, braces and
 * trusses read six coordinates. Floors and walls read a vertex count and consume that many
 * following lines from the shared data array. DeepCopy rebuilds the original copy with every
 * element flagged Original, and refills the used section set from it.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

namespace MelriLix
{
    /// <summary>
    /// Holder Class for *ELEMENT
    /// </summary>
    public class DataElementList : MsData<int, MsElement> 
    {
        /// <summary>
        /// Section ids the elements use, each as key and value
        /// </summary>
        public Dictionary<int, int> UsedSectionList 
        {
            get { return usedSections; }
            set { usedSections = value; }
        }
        Dictionary<int, int> usedSections = new Dictionary<int, int>();

        public DataElementList() 
        {
            _commandName = "*ELEMENT";
        }

        //Make public the protected DeepCopy
        public bool RefreshOriginalCopy()
        {
            return DeepCopy();
        }

        protected override bool DeepCopy()
        {
            // Both collections are cleared first, so calling RefreshOriginalCopy again replaces
            // their contents rather than adding to them.
            _originalCopy.Clear();
            usedSections.Clear();
            
            if (_original.Count != 0)
            {
                foreach (KeyValuePair<int, MsElement> ele in _original)
                {
                    MsElement item = new MsElement(ele.Value);
                    item.Flag = MemberStatus.Original;
                    _originalCopy.Add(item.Id, item);

                    // Each section id is added once, as both key and value, so elements with
                    // sections 5, 5 and 7 leave {5:5, 7:7}.
                    if (usedSections.Count == 0)
                    {
                        usedSections.Add(item.SectionId, item.SectionId);
                    }
                    else
                    {
                        if (!usedSections.Keys.Contains(item.SectionId))
                            usedSections.Add(item.SectionId, item.SectionId);
                    }
                }
            }
            return true;
        }

        protected override void AddToOriginal(string row, ref int i, string[] data)
        {
            // The shared index is passed through so that floor and wall rows can advance past
            // their vertex lines.
            Tuple<int, MsElement> item = GetItem(row, data, ref i);
            _original.Add(item.Item1, item.Item2);
        }

        protected override void AddToRevised(string row, ref int i, string[] data)
        {
            Tuple<int, MsElement> item = GetItem(row, data, ref i);
            _revised.Add(item.Item1, item.Item2);
        }

        protected Tuple<int, MsElement> GetItem(string row, string[] data, ref int index)
        {
            // The base parse fills id, material, section and nodes, and the branches below add the
            // type-specific fields.
            MsElement item = GetItem(row).Item2;
            string[] columns = row.Split(',');

            ElementType type;
            string elType = columns[1].Trim();

            // Curved beam is tested first because its name contains BEAM. A type string that
            // matches no branch leaves the element without type-specific fields.
            if (IsCurvedBeam(elType, out type))
            {
                GetCurvedBeam(columns, type, ref item);
            }
            else if (IsBeamBraceOrTruss(elType, out type))
            {
                GetBeamBraceOrTruss(columns, type, ref item);
            }
            else if (IsWallOrFloor(columns[1].Trim(), out type))
            {
                GetFloorOrWall(columns, ref item, data, ref index);
            }

            // The angle is read from column 6 only for types ordered before CURVEDBEAM in
            // ElementType.
            if (item.Type < ElementType.CURVEDBEAM)
            {
                item.Angle = double.Parse(columns[6].Trim(), CultureInfo.InvariantCulture);
            }
            
            return Tuple.Create(item.Id, item);
        }

        protected override Tuple<int, MsElement> GetItem(string row)
        {
            string[] columns = row.Split(',');
            MsElement item = new MsElement();
            item.Id = int.Parse(columns[0].Trim());
            item.MaterialId = int.Parse(columns[2].Trim());
            item.SectionId = int.Parse(columns[3].Trim());
            // N1 comes from column 5 and N2 from column 4; for floors and walls, N1 is later
            // overwritten with the vertex count.
            item.Nodes.N1 = int.Parse(columns[5].Trim());
            item.Nodes.N2 = int.Parse(columns[4].Trim());
            return Tuple.Create(item.Id, item);
        }

        /// <summary>
        /// checks values for BEAM, BRACE, TRUSS
        /// </summary>
        bool IsBeamBraceOrTruss(string value, out ElementType type)
        {
            type = ElementType.NONE;

            // CURVEDBEAM contains BEAM
            if (value.Contains("CURVEDBEAM"))
            {
                return false;
            }

            // The checks run in sequence, so a string containing more than one keyword takes the
            // last match: TRUSS over BRACE over BEAM.
            if (value.Contains("BEAM")) { type = ElementType.BEAM; }
            if (value.Contains("BRACE")) { type = ElementType.BRACE; }
            if (value.Contains("TRUSS")) { type = ElementType.TRUSS; }

            return type != ElementType.NONE;
        }

        bool IsCurvedBeam(string value, out ElementType type)
        {
            type = ElementType.NONE;
            if (value.Contains("CURVEDBEAM"))
            {
                type = ElementType.CURVEDBEAM;
                return true;
            }
            return false;
        }

        bool IsWallOrFloor(string value, out ElementType type)
        {
            type = ElementType.NONE;

            // Only exact matches count here, unlike the Contains tests used for framing types.
            if (value == "WALL") { type = ElementType.WALL; }
            if (value == "FLOOR") { type = ElementType.FLOOR; }

            return type != ElementType.NONE;
        }

        void GetBeamBraceOrTruss(string[] columns, ElementType type, ref MsElement e)
        {
            e.Type = type;
            // Reads two points of three values each, from columns 7 to 9 and from columns 10 to
            // 12.
            e.InitializeCoordinates(6);

            e.Coordinates[0] = double.Parse(columns[7], CultureInfo.InvariantCulture);
            e.Coordinates[1] = double.Parse(columns[8], CultureInfo.InvariantCulture);
            e.Coordinates[2] = double.Parse(columns[9], CultureInfo.InvariantCulture);

            e.Coordinates[3] = double.Parse(columns[10], CultureInfo.InvariantCulture);
            e.Coordinates[4] = double.Parse(columns[11], CultureInfo.InvariantCulture);
            e.Coordinates[5] = double.Parse(columns[12], CultureInfo.InvariantCulture);

            // default
            e.ZJust = 0;

            // if length is 14, a justification is specified.
            if (columns.Length > 13)
            {
                e.ZJust = int.Parse(columns[13]);
            }
        }

        void GetCurvedBeam(string[] columns, ElementType type, ref MsElement e)
        {
            e.Type = type;
            e.Id = int.Parse(columns[0]);

            // Justification is read only when an eleventh column exists; otherwise ZJust keeps
            // whatever value the element already had.
            if (columns.Length > 10)
            {
                e.ZJust = int.Parse(columns[10]);
            }

            // Each point column holds x, y and z separated by colons, for example 1.5:0:3.
            string[] start = columns[7].Split(':');
            e.StartPoint = new double[3];
            e.StartPoint[0] = double.Parse(start[0], CultureInfo.InvariantCulture);
            e.StartPoint[1] = double.Parse(start[1], CultureInfo.InvariantCulture);
            e.StartPoint[2] = double.Parse(start[2], CultureInfo.InvariantCulture);

            string[] mid = columns[8].Split(':');
            e.MidPoint = new double[3];
            e.MidPoint[0] = double.Parse(mid[0], CultureInfo.InvariantCulture);
            e.MidPoint[1] = double.Parse(mid[1], CultureInfo.InvariantCulture);
            e.MidPoint[2] = double.Parse(mid[2], CultureInfo.InvariantCulture);
            
            string[] end = columns[9].Split(':');
            e.EndPoint = new double[3];
            e.EndPoint[0] = double.Parse(end[0], CultureInfo.InvariantCulture);
            e.EndPoint[1] = double.Parse(end[1], CultureInfo.InvariantCulture);
            e.EndPoint[2] = double.Parse(end[2], CultureInfo.InvariantCulture);

            // this is still used by topo comparison routines
            e.InitializeCoordinates(9);

            e.Coordinates[0] = e.StartPoint[0];
            e.Coordinates[1] = e.StartPoint[1];
            e.Coordinates[2] = e.StartPoint[2];

            e.Coordinates[3] = e.EndPoint[0];
            e.Coordinates[4] = e.EndPoint[1];
            e.Coordinates[5] = e.EndPoint[2];

            e.Coordinates[6] = e.MidPoint[0];
            e.Coordinates[7] = e.MidPoint[1];
            e.Coordinates[8] = e.MidPoint[2];
        }

        void GetFloorOrWall(string[] columns, ref MsElement e, string[] data, ref int index)
        {
            e.Type = columns[1].Trim() == "FLOOR" ? ElementType.FLOOR : ElementType.WALL;
            // Column 4 is the vertex count, column 5 the sub type and column 6 the surface id.
            e.SubTypeId = int.Parse(columns[5]);
            e.SurfaceId = int.Parse(columns[6]);
            e.Nodes.N1 = int.Parse( columns[4] );
            
            // Holds three slots per vertex, so a count of 4 gives 12 coordinates.
            e.InitializeCoordinates( e.Nodes.N1 * 3);
            int i = 0;
            while (i < e.Nodes.N1)
            {
                // Blank lines are skipped without being counted, so with a count of 2 and
                // following lines blank, v1, v2, the index ends on v2 and the caller continues
                // after it. Running out of lines throws IndexOutOfRangeException.
                index++;                              
                if (!String.IsNullOrWhiteSpace(data[index]))
                {
                    string[] cordArr = data[index].Split(',');
                    e.Coordinates[i * 3] = double.Parse(cordArr[0], CultureInfo.InvariantCulture); 
                    e.Coordinates[(i * 3) + 1] = double.Parse(cordArr[1], CultureInfo.InvariantCulture); 
                    e.Coordinates[(i * 3) + 2] = double.Parse(cordArr[2], CultureInfo.InvariantCulture);   
                    i++;
                }
            }            
        }
    }
}
