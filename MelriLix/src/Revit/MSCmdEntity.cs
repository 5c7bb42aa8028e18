/*
 * Holds the element model. MsElement records an element's geometry, node numbers and material,
 * section and surface ids, plus three ElementDescription snapshots named Original, Current and
 * Revised, and MemberStatus and EditStatus flags. Each argument-taking constructor fills the
 * fields for one kind of input and resets the flags and descriptions. CompareTo and AnglesMatch
 * decide whether two elements coincide, using a 0.0005 tolerance. Both CompareTo overloads return
 * 0 for a match and 1 otherwise, so they test equality rather than sort. The global using makes
 * Revit.MS visible across the project, and the ElementType alias picks MelriLix's type over the
 * Revit API class of the same name.
 */
global using Revit.MS;
using System;
using Autodesk.Revit.DB;
using MelriLix;
using ElementType = MelriLix.ElementType;

namespace Revit
{
    namespace MS
    {
        public struct ElementDescription
        {
            public string Section { get; set; }
            public string Shift { get; set; }
            public string Angle { get; set; }
            /// <summary>
            /// A default ElementDescription has null strings; Initialize sets all three to empty.
            /// </summary>
            public void Initialize()
            {
                Section = "";
                Shift = "";
                Angle = "";
            }
        }
        /// <summary>
        /// Eight node slots. Default values are zeros, and the argument-taking constructors set at
        /// most N1 to N4.
        /// </summary>
        public struct ElementNodes
        {
            public Int32 N1 { get; set; }
            public Int32 N2 { get; set; }
            public Int32 N3 { get; set; }
            public Int32 N4 { get; set; }
            public Int32 N5 { get; set; }
            public Int32 N6 { get; set; }
            public Int32 N7 { get; set; }
            public Int32 N8 { get; set; }
        }
        /// <summary>
        /// MsElement is a class, so a separate copy needs the MsElement(MsElement) constructor.
        /// Coordinates stores points as consecutive x, y, z values, which is how Cord.Length / 3
        /// and the two-point CompareTo read it.
        /// </summary>
        public class MsElement : IComparable
        {
            

            public ElementDescription Original;
            public ElementDescription Current;
            public ElementDescription Revised;
            public double[] Coordinates { get; set; }
            public int MaterialId { get; set; }
            public int SectionId { get; set; }
            public int SurfaceId { get; set; }
            public int SubTypeId { get; set; }
            public int RevitId { get; set; }
            public int Id { get; set; }
            public double[] StartPoint { get; set; }
            public double[] MidPoint { get; set; }
            public double[] EndPoint { get; set; }
            public MemberStatus Flag { get; set; }
            public EditStatus FlagEdit;
            public ElementType Type { get; set; }
            public double Angle { get; set; }
            public int ZJust { get; set; }
            public ElementNodes Nodes;

            /// <summary>
            /// This tolerance is used for both coordinates and angles, and it is looser than the
            /// 0.0001 used by Node and MsSurface.
            /// </summary>
            private const double PRECISION = 0.0005;

            /// <summary>
            /// Leaves every member at its default, including a null Coordinates. The Initialize
            /// methods are not called, so the description strings stay null.
            /// </summary>
            public MsElement()
            {
            }

            /// <summary>
            /// Four-node form. RevitId, Angle and ZJust start at 0, and every flag and description
            /// struct is reset.
            /// </summary>
            public MsElement(Int32 id, ElementType type, Int32 materialId, Int32 sectionId, Int32 node1, Int32 node2,
                Int32 node3, Int32 node4, Int32 subTypeId, Int32 surfaceId, double[] coordinates)
            {
                this.MaterialId = materialId;
                this.SectionId = sectionId;
                this.SurfaceId = surfaceId;
                this.SubTypeId = subTypeId;
                RevitId = 0;
                this.Id = id;
                Flag = MemberStatus.Original;
                FlagEdit.Initialize();
                Original.Initialize();
                Current.Initialize();
                Revised.Initialize();
                Coordinates = coordinates;
                Type = type;
                Angle = 0;
                ZJust = 0;
                Nodes.N1 = node1;
                Nodes.N2 = node2;
                Nodes.N3 = node3;
                Nodes.N4 = node4;

            }

            public MsElement(Int32 id, ElementType type, Int32 materialId, Int32 sectionId, Int32 subTypeId,
                Int32 surfaceId, double[] Cord)
            {
                this.MaterialId = materialId;
                this.SectionId = sectionId;
                this.SubTypeId = subTypeId;
                this.SurfaceId = surfaceId;
                RevitId = 0;
                this.Id = id;
                // N1 stores the number of points, Cord.Length / 3. Twelve values give 4, and a
                // length not divisible by 3 is truncated, so 10 values give 3.
                Nodes.N1 = Cord.Length / 3;
                Coordinates = Cord;
                Type = type;
                Angle = 0;
                ZJust = 0;
                Flag = MemberStatus.Original;
                FlagEdit.Initialize();
                Original.Initialize();
                Current.Initialize();
                Revised.Initialize();
            }

            /// <summary>
            /// Two-node form with an angle. SurfaceId and SubTypeId are fixed at 0.
            /// </summary>
            public MsElement(Int32 id, ElementType type, Int32 materialId, Int32 sectionId, Int32 n1, Int32 n2,
                double angle,double[] coordinates)
            {
                this.MaterialId = materialId;
                this.SectionId = sectionId;
                this.SurfaceId = 0;
                this.SubTypeId = 0;
                RevitId = 0;
                this.Id = id;
                this.Coordinates = coordinates;
                this.Nodes.N1 = n1;
                this.Nodes.N2 = n2;
                Angle =angle;
                Type = type;
                ZJust = 0;
                Flag = MemberStatus.Original;
                FlagEdit.Initialize();
                Original.Initialize();
                Current.Initialize();
                Revised.Initialize();
            }

            /// <summary>
            /// Three-point form. StartPoint, EndPoint and MidPoint keep the caller's arrays, and
            /// Coordinates gets a new nine-value array laid out as start, end, mid. Each point
            /// array needs at least three values, or the copy throws IndexOutOfRangeException.
            /// ZJust is 2 here and 0 in the other constructors.
            /// </summary>
            public MsElement(Int32 id, ElementType type, Int32 materialId, Int32 sectionId, double angle, double[] startPoint,
                double[] endPoint, double[] midPoint)
            {
                this.MaterialId = materialId;
                this.SectionId = sectionId;
                this.Id = id;
                this.SurfaceId = 0;
                this.SubTypeId = 0;
                RevitId = 0;
                this.StartPoint = startPoint;
                this.EndPoint = endPoint;
                this.MidPoint = midPoint;
                this.Angle = angle;
                Type = type;
                ZJust = 2;
                Flag = MemberStatus.Original;
                FlagEdit.Initialize();
                Original.Initialize();
                Current.Initialize();
                Revised.Initialize();
                InitializeCoordinates(9);
                Coordinates[0] = startPoint[0];
                Coordinates[1] = startPoint[1];
                Coordinates[2] = startPoint[2];
                Coordinates[3] = endPoint[0];
                Coordinates[4] = endPoint[1];
                Coordinates[5] = endPoint[2];
                Coordinates[6] = midPoint[0];
                Coordinates[7] = midPoint[1];
                Coordinates[8] = midPoint[2];
                
            }

            /// <summary>
            /// Copies the ids, angle, type, nodes and the Coordinates reference, so both elements
            /// share one array and a change made through either shows in the other. SurfaceId,
            /// SubTypeId, RevitId and ZJust go back to 0, the flags and descriptions are reset, and
            /// StartPoint, EndPoint and MidPoint stay null.
            /// </summary>
            public MsElement(MsElement e)
            {
                MaterialId = e.MaterialId;
                SectionId = e.SectionId;
                SurfaceId = 0;
                SubTypeId = 0;
                RevitId = 0;
                Id = e.Id;
                Coordinates = e.Coordinates;
                Angle=e.Angle;
                // ElementNodes is a struct, so this copies all eight slots.
                Nodes = e.Nodes;
                Type = e.Type;
                ZJust =0;
                Flag = MemberStatus.Original;
                FlagEdit.Initialize();
                Original.Initialize();
                Current.Initialize();
                Revised.Initialize();
            }

            public void InitializeCoordinates(int numCoordinates)
            {
                Coordinates = new double[numCoordinates];
            }
            
            /// <summary>
            /// Matches element-wise within PRECISION in the stored order, then requires exact Angle
            /// and Type equality. Example: (0, 0, 0, 1, 0, 0) against (1, 0, 0, 0, 0, 0) returns 1
            /// here, because reversed points are not tried. Throws InvalidCastException when obj is
            /// not an MsElement.
            /// </summary>
            public int CompareTo(object obj)
            {
                MsElement e = (MsElement)obj;

                if (Coordinates.Length != e.Coordinates.Length)
                {
                    return 1;
                }

                for (int i = 0; i < Coordinates.Length; i++)
                {
                    if (Coordinates[i] - e.Coordinates[i]>PRECISION)
                    {
                        return 1;
                    }
                    else if (Coordinates[i] - e.Coordinates[i] < -PRECISION)
                    {
                        return 1;
                    }
                }

                if (Angle != e.Angle)
                {
                    return 1;   
                }

                if (Type != e.Type)
                {
                    return 1;
                }

                return 0;
            }

            /// <summary>
            /// Unlike the object overload, a six-value element (two points) also matches with its
            /// points reversed. Angle is not compared here, but SurfaceId and SubTypeId must be
            /// equal. Example: (0, 0, 0, 1, 0, 0) against (1, 0, 0, 0, 0, 0) fails the direct pass,
            /// then passes the reversed pass, so Type and the ids decide.
            /// </summary>
            public int CompareTo(MsElement obj)
            {
                MsElement e = obj;
                if(Coordinates.Length!=e.Coordinates.Length)
                {
                    return 1;
                }
                if(Coordinates.Length==6)
                {
                    bool match = true;
                    for(int i=0; i<Coordinates.Length; i++)
                    {
                        if(Math.Abs(Coordinates[i]-e.Coordinates[i])>PRECISION)
                        {
                            match = false;
                            break;
                        }
                    }
                    if(!match)
                    {
                        // In the reversed pass, for each axis, this element's start must match the
                        // other's end, and this element's end must match the other's start.
                        for(int i=0; i<Coordinates.Length-3; i++)
                        {
                            if(Math.Abs(Coordinates[i]-e.Coordinates[i+3])>PRECISION)
                            {
                                return 1;
                            }
                            else if(Math.Abs(Coordinates[i+3]-e.Coordinates[i])>PRECISION)
                            {
                                return 1;
                            }
                        }
                    }
                }
                else if(Coordinates.Length==e.Coordinates.Length)
                {
                    for(int i=0; i<Coordinates.Length; i++)
                    {
                        if(Coordinates[i]-e.Coordinates[i]>PRECISION)
                        {
                            return 1;
                        }
                        else if(Coordinates[i]-e.Coordinates[i]<-PRECISION)
                        {
                            return 1;
                        }
                    }
                }
                if(Type!=e.Type)
                {
                    return 1;
                }
                if(SurfaceId!=e.SurfaceId)
                {
                    return 1;
                }
                if(SubTypeId!=e.SubTypeId)
                {
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Reduces both angles to the range [0, 360) and compares them within PRECISION.
            /// Example: in C#, -90 % 360 is -90, and adding 360 gives 270, which matches 270; 450
            /// becomes 90.
            /// </summary>
            public bool AnglesMatch(object obj)
            {
                MsElement e = (MsElement)obj;

                double angleOne = e.Angle % 360;
                double angleTwo = this.Angle % 360;

                if (angleOne < 0)
                {
                    angleOne += 360;
                }
                if (angleTwo < 0)
                {
                    angleTwo += 360;
                }

                if ((angleOne - angleTwo) > PRECISION)
                {
                    return false;
                }
                else if ((angleOne - angleTwo) < -PRECISION)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
