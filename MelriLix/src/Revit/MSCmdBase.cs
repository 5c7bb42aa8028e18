/*
 * Collects structural model data into command blocks and writes each block as text to a
 * StreamWriter. Each command class derives from MSCmdBase, keeps its rows in a list, gains rows
 * through its add methods and emits them in writeCmd. writeCmd writes nothing when no rows were
 * added. A written block is a '*name ; comment' header, then the description line, then one line
 * per row with values scaled by RevitToMS.unitConversion ratios, then a line holding one space.
 * The structs hold the row data, and Node, MsSurface and Story also supply tolerance-based
 * comparisons.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using MelriLix;
namespace Revit
{
    namespace MS
    {
        //
        // Base class for MS commands
        //
        public abstract class MSCmdBase
        {
            /// <summary>
            /// Every subclass's writeCmd reads these three header values: the name and comment form
            /// the '*' line, and the description is written unchanged as the next line.
            /// </summary>
            protected string m_cmdName;		    // command name
            protected string m_cmdComment;     // comment
            protected string m_cmdDesc;		    // command description. e.g, "NO, NAME, AA, BB, CC, DD, HH. VV, X, Y, Z" in case of "LOAD" command.

            /// <summary>
            /// It is protected, so only subclasses construct it. The values are stored as given,
            /// with no checks, and the public properties below can replace them later.
            /// </summary>
            protected MSCmdBase( string cmdName, string cmdComment, string cmdDesc )
            {
                m_cmdName = cmdName;
                m_cmdComment = cmdComment;
                m_cmdDesc = cmdDesc;
            }

            public string CommandName
            {
                get
                {
                    return m_cmdName;
                }
                set
                {
                    m_cmdName = value;
                }
            }

            public string  CommandComment
            {
                get
                {
                    return m_cmdComment;
                }
                set
                {
                    m_cmdComment = value;
                }
            }

            public string CommandDescription
            {
                get
                {
                    return m_cmdDesc;
                }
                set
                {
                    m_cmdDesc = value;
                }
            }

            /// <summary>
            /// Implementations append their whole block to sw. None of the overrides here flush or
            /// close the writer.
            /// </summary>
            public abstract void writeCmd( StreamWriter sw );
        }    
        /// <summary>
        /// A default-constructed value has every flag false until Initialize is called.
        /// </summary>
        public struct EditStatus
        {
            public bool Cord;
            public bool Section;
            public bool Angle;
            public bool Original;
            public bool OriginalIDgone;
            public void Initialize()
            {
                // After this call, Original is the only flag that is true.
                OriginalIDgone = false;
                Original = true;
                Section = false;
                Angle = false;
                Cord = false;
            }
        };
        /// <summary>
        /// Ordering compares cx, then cy, then cz, and treats any two values within PRECISION of
        /// each other as equal. iNo and Flag play no part in the ordering.
        /// </summary>
        public struct Node : IComparable
        {
            public int iNo;
            public double cx;
            public double cy;
            public double cz;
            private MemberStatus m_flag;
            const double PRECISION = 0.0001;
            public Node( int iNo, double cx, double cy, double cz )
            {
                this.iNo = iNo; this.cx = cx; this.cy = cy; this.cz = cz;
                m_flag = MemberStatus.Original;
            }
            /// <summary>
            /// The copy takes the number and coordinates, but it resets Flag to Original instead of
            /// copying nd.Flag.
            /// </summary>
            public Node(Node nd)
            {
                this.iNo = nd.iNo; this.cx = nd.cx; this.cy = nd.cy; this.cz = nd.cz;
                m_flag = MemberStatus.Original;
            }
            public MemberStatus Flag
            {
                get
                {
                    return m_flag;
                }
                set
                {
                    m_flag = value;
                }
            }
            /// <summary>
            /// Returns the sign of the first axis whose difference exceeds PRECISION. Example: cx
            /// 2.00005 against 2.0 differs by 0.00005, which is inside the tolerance, so the
            /// comparison falls through to cy; cy 1.0 against 3.0 then gives -1. Unboxing throws
            /// InvalidCastException when obj is not a Node.
            /// </summary>
            public int CompareTo(object obj)
            {
                Node nd = (Node)obj;
                if (cx - nd.cx > PRECISION)
                {
                    return 1;
                }
                else if (cx - nd.cx < -PRECISION)
                {
                    return -1;
                }

                if (cy - nd.cy > PRECISION)
                {
                    return 1;
                }
                else if (cy - nd.cy < -PRECISION)
                {
                    return -1;
                }

                if (cz - nd.cz > PRECISION)
                {
                    return 1;
                }
                else if (cz - nd.cz < -PRECISION)
                {
                    return -1;
                }

                return 0;
            }
        }

        //
        // STRUCTURE of surface thickness specified.
        //
        public struct MsSurface : IComparable
        {
            public int Id;
            public string Type;
            public double ThicknessIn;
            public double ThicknessOut;
            public bool SameInOutPlane;
            const double PRECISION = 0.0001;
            public string MaterialName;
            public double SpanDirection;
            /// <summary>
            /// Id doubles as the thickness number that MSCmdThickness.addThickness assigns.
            /// </summary>
            public MsSurface(int iTHK, string sType, bool bSAME, double dTHIK_IN, double dTHIK_OUT, string LayerInfo, double SpanDir)
            {
                Id = iTHK; Type = sType; SameInOutPlane = bSAME; ThicknessIn = dTHIK_IN; ThicknessOut = dTHIK_OUT; MaterialName = LayerInfo;
                SpanDirection = SpanDir;
            }
            /// <summary>
            /// Orders by ThicknessIn, ThicknessOut and SpanDirection, each within the PRECISION
            /// tolerance, and then by MaterialName lower-cased and compared ordinally. Id, Type and
            /// SameInOutPlane are ignored, so two surfaces that differ only in those compare equal.
            /// Example: 0.2/0.2/0 with 'Concrete' against 0.2/0.2/0 with 'concrete' returns 0.
            /// </summary>
            public int CompareTo(object obj)
            {
                MsSurface nd = (MsSurface)obj;
                if (ThicknessIn - nd.ThicknessIn > PRECISION)
                {
                    return 1;
                }
                else if (ThicknessIn - nd.ThicknessIn < -PRECISION)
                {
                    return -1;
                }

                if (ThicknessOut - nd.ThicknessOut > PRECISION)
                {
                    return 1;
                }
                else if (ThicknessOut - nd.ThicknessOut < -PRECISION)
                {
                    return -1;
                }

                if (SpanDirection - nd.SpanDirection > PRECISION)
                {
                    return 1;
                }
                else if (SpanDirection - nd.SpanDirection < -PRECISION)
                {
                    return -1;
                }

                // Lower-casing both names makes the material match case-insensitive, so names that
                // differ only in case fall through to 0.
                if (MaterialName.ToLower() != nd.MaterialName.ToLower())
                {
                    return string.Compare(MaterialName.ToLower(), nd.MaterialName.ToLower(), StringComparison.Ordinal);
                }

                return 0;
            }
        };

        //
        // MS command "THICKNESS".
        //
        public class MSCmdThickness : MSCmdBase
        {
            /// <summary>
            /// SortedList orders its keys with MsSurface.CompareTo, so it also rejects duplicates
            /// by thickness, span and material.
            /// </summary>
            protected SortedList m_cmdData;		// Key is surface, value is thickness number.

            public MSCmdThickness(string cmdName, string cmdComment, string cmdDesc)
                : base(cmdName, cmdComment, cmdDesc)
            {
                m_cmdData = new SortedList();
            }

            /// <summary>
            /// Numbers are issued as Count + 1, so successful adds get 1, 2, 3 and so on, in call
            /// order. A failed add does not grow Count, so the next number stays unchanged.
            /// </summary>
            public int addThickness(string sType, bool bSAME, double dTHIK_IN, double dTHIK_OUT, string LayerInfo, double SpanDir)
            {
                int thicknessNumber = m_cmdData.Count + 1;

                // SortedList.Add throws ArgumentException when an equal key is already present,
                // which here means a surface that matches an existing one within tolerance. The -1
                // tells the caller that nothing was added; getThicknessNumber can then fetch the
                // existing number.
                try
                {
                    m_cmdData.Add(new MsSurface(thicknessNumber, sType, bSAME, dTHIK_IN, dTHIK_OUT, LayerInfo,  SpanDir), thicknessNumber);
                    return thicknessNumber;
                }
                catch (System.ArgumentException)
                {
                    return -1;
                }
            }

            /// <summary>
            /// Looks up by the four fields the comparison uses. The probe's Id, Type and
            /// SameInOutPlane do not affect the match, because CompareTo ignores them. The
            /// SortedList indexer yields null for a missing key, which becomes -1.
            /// </summary>
            public int getThicknessNumber(double dTHIK_IN, double dTHIK_OUT, string LayerInfo, double SpanDir)
            {
                object obj = m_cmdData[new MsSurface(0, "VALUE", true, dTHIK_IN, dTHIK_OUT, LayerInfo, SpanDir)];
                if (obj != null)
                {
                    return (int)obj;
                }
                else
                {
                    return -1;
                }
            }

            //
            public override void writeCmd(StreamWriter sw)
            {
                // An empty command writes nothing, not even its header.
                if (m_cmdData.Count == 0) return;

                sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
                sw.WriteLine(m_cmdDesc);

                // The rows are re-keyed by thickness number, so they are written in number order
                // rather than in the surface order used for lookups. Example: adding 0.3 and then
                // 0.1 sorts the surfaces as 0.1 (number 2), 0.3 (number 1), but the output lists
                // number 1 first.
                IDictionaryEnumerator idic = m_cmdData.GetEnumerator();
                SortedList o = new SortedList();

                while (idic.MoveNext())
                {
                    o.Add(idic.Value, idic.Key);
                }
                

                IList ValueList = o.GetValueList();
                for (int i = 0; i < ValueList.Count; i++)
                {
                    MsSurface msTHK = (MsSurface)(ValueList[i]);
                    // Both thicknesses are scaled by LengthRatio. SpanDirection is written
                    // unscaled, and SameInOutPlane is written as YES or NO.
                    sw.WriteLine("   {0},  {1},  {2},  {3}, {4}, {5}, {6}", msTHK.Id, msTHK.Type, (msTHK.SameInOutPlane ? "YES" : "NO"),
                        msTHK.ThicknessIn*RevitToMS.unitConversion.LengthRatio, msTHK.ThicknessOut*RevitToMS.unitConversion.LengthRatio, msTHK.MaterialName,
                        msTHK.SpanDirection);
                }

                sw.WriteLine(" ");
            }
        }

        /// <summary>
        /// Holds one support row. constraint is a six-character mask in the order Dx, Dy, Dz, Rx,
        /// Ry, Rz.
        /// </summary>
        public struct Constraint
        {
            public int iNo;
            public double x, y, z;
            public string constraint;
            public string group;
            public Constraint(int iNo, double x, double y, double z, int Dx, int Dy, int Dz, int Rx, int Ry, int Rz,string group)
            {
                this.iNo = iNo; 
                this.x = x; this.y = y; this.z = z; this.group = group;
                // Starts fully fixed as '111111' and turns the position of each argument equal to
                // 0 into '0'. Any other value, including a negative one or 2, keeps '1'. Example:
                // Dx = 0 and Rz = 0, with the rest 1, gives '011110'.
                System.Text.StringBuilder sb = new StringBuilder("111111");
                if (Dx == 0)
                {
                    // Replace 1 with 0.
                    sb.Replace('1', '0', 0, 1);
                }
                if (Dy == 0)
                {
                    // Replace 1 with 0.
                    sb.Replace('1', '0', 1, 1);
                }
                if (Dz == 0)
                {
                    // Replace 1 with 0.
                    sb.Replace('1', '0', 2, 1);
                }
                if (Rx == 0)
                {
                    // Replace 1 with 0.
                    sb.Replace('1', '0', 3, 1);
                }
                if (Ry == 0)
                {
                    // Replace 1 with 0.
                    sb.Replace('1', '0', 4, 1);
                }
                if (Rz == 0)
                {
                    // Replace 1 with 0.
                    sb.Replace('1', '0', 5, 1);
                }

                constraint = sb.ToString();
            }
        }
        //
        // MS command "Constraint".
        //
        public class MSCmdConstraint : MSCmdBase
        {
            protected ArrayList m_cmdData;		// constraints

            public MSCmdConstraint(string cmdName, string cmdComment, string cmdDesc): base(cmdName, cmdComment, cmdDesc)
            {
                m_cmdData = new ArrayList();
            }

            /// <summary>
            /// Rows are appended in call order with no duplicate check, so the same node can be
            /// written twice.
            /// </summary>
            public void addConstraint( int iNo, double x, double y, double z, int Dx, int Dy, int Dz, int Rx, int Ry, int Rz, string group )
            {
                m_cmdData.Add( new Constraint( iNo, x, y, z, Dx, Dy, Dz, Rx, Ry, Rz, group) );
            }

            public override void writeCmd( StreamWriter sw )
            {
                if( m_cmdData.Count == 0 )
                    return;

                sw.WriteLine( "*{0}  ; {1}", m_cmdName, m_cmdComment );
                sw.WriteLine( m_cmdDesc );

                IEnumerator ienum = m_cmdData.GetEnumerator();
                while( ienum.MoveNext() )
                {
                    Constraint ld = (Constraint)ienum.Current;
                    // Coordinates are scaled by LengthRatio, while the mask and the group are
                    // written as stored.
                    sw.WriteLine("   {0},  {1},  {2},  {3},  {4},  {5}", ld.iNo,
                        ld.x * RevitToMS.unitConversion.LengthRatio,
                         ld.y * RevitToMS.unitConversion.LengthRatio,
                          ld.z * RevitToMS.unitConversion.LengthRatio,
                        ld.constraint, ld.group);
                }
                sw.WriteLine( " " );
            }
        }

        /// <summary>
        /// Three translational and three rotational stiffness values, plus a row number and a
        /// group.
        /// </summary>
        public struct Spring 
        {
            public int iNo;
            public double SDx, SDy, SDz, SRx, SRy, SRz;
            public string group;
            public Spring(int iNo, double SDx, double SDy, double SDz, double SRx, double SRy, double SRz, string group)
            {
                this.iNo = iNo;
                this.group = group;
                this.SDx = SDx; this.SDy = SDy; this.SDz = SDz; 
                this.SRx = SRx; this.SRy = SRy; this.SRz = SRz; 
            }
        }
        //
        // MS command "Spring".
        //
        public class MSCmdSpring : MSCmdBase
        {
            protected ArrayList m_cmdData;		// springs

            public MSCmdSpring(string cmdName, string cmdComment, string cmdDesc)
                : base(cmdName, cmdComment, cmdDesc)
            {
                m_cmdData = new ArrayList();
            }

            public void addSpring(int iNo, double SDx, double SDy, double SDz, double SRx, double SRy, double SRz, string group)
            {
                m_cmdData.Add(new Spring(iNo, SDx, SDy, SDz, SRx, SRy, SRz, group));
            }

            /// <summary>
            /// Scales the passed copy in place: translational values by PointSpringRatio and
            /// rotational values by RotationalPointSpringRatio.
            /// </summary>
            private void convertRevitSpringToDisplayUnit(ref Spring spr)
            {
                //from Revit internal unit to the unit corresponding to the specified method (CSV, xml ...) 
                 spr.SDx= spr.SDx * RevitToMS.unitConversion.PointSpringRatio;
                 spr.SDy = spr.SDy * RevitToMS.unitConversion.PointSpringRatio;
                 spr.SDz= spr.SDz * RevitToMS.unitConversion.PointSpringRatio;
                 spr.SRx= spr.SRx * RevitToMS.unitConversion.RotationalPointSpringRatio;
                 spr.SRy = spr.SRy * RevitToMS.unitConversion.RotationalPointSpringRatio;
                 spr.SRz= spr.SRz * RevitToMS.unitConversion.RotationalPointSpringRatio;
           }
       
            public override void writeCmd(StreamWriter sw)
            {
                if (m_cmdData.Count == 0)
                    return;

                sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
                sw.WriteLine(m_cmdDesc);

                IEnumerator ienum = m_cmdData.GetEnumerator();
                while (ienum.MoveNext())
                {
                    // Unboxing from the ArrayList yields a copy, so the conversion below changes
                    // only ld. The stored springs stay unscaled, and calling writeCmd again does
                    // not scale them twice.
                    Spring ld = (Spring)ienum.Current;

                     convertRevitSpringToDisplayUnit(ref ld);//spring value is specified as internal revit unit. conversion is necessary to specify the Section properties as data input for structural solvers

                    sw.WriteLine("   {0},  {1},  {2}, {3}, {4}, {5}, {6}, {7}", ld.iNo, ld.SDx, ld.SDy, ld.SDz, ld.SRx, ld.SRy, ld.SRz, ld.group );
                }
                sw.WriteLine(" ");
            }
        }

        /// <summary>
        /// A level row: a name, an elevation, a flag that MSCmdStory writes as YES or NO, and a
        /// Revit element id.
        /// </summary>
        public struct Story
        {
            public string sName;
            public double level;
            public bool bFLDIAP;
            public int revitID;
            public MemberStatus m_flag;
            public string CurLevelDescription;
            public string RevisedLevelDescription;
            public string OriginalLevelDescription;

            public Story(string sName, double level, bool bFLDIAP, int revitID)
            {
                this.sName = sName; this.level = level;
                this.bFLDIAP = bFLDIAP;
                this.revitID = revitID;
                CurLevelDescription = "";
                OriginalLevelDescription = ""; RevisedLevelDescription = "";
                m_flag = MemberStatus.Original;
            }

            public MemberStatus Flag
            {
                get
                {
                    return m_flag;
                }
                set
                {
                    m_flag = value;
                }
            }

            /// <summary>
            /// The copy keeps the name, elevation, flag and id, but resets the three descriptions
            /// to empty and Flag to Original.
            /// </summary>
            public Story(Story lvl)
            {
                this.sName = lvl.sName;
                this.level = lvl.level;
                this.bFLDIAP = lvl.bFLDIAP;
                this.revitID = lvl.revitID;
                CurLevelDescription = "";
                OriginalLevelDescription = ""; RevisedLevelDescription = "";
                m_flag = MemberStatus.Original;
            }

            /// <summary>
            /// Elevations within 1.0E-5 of each other count as equal. Among those, any difference
            /// in name returns 1 whichever side is larger, so the result tells equal from unequal
            /// but does not order the names.
            /// </summary>
            public int CompareTo(object obj)
            {
                Story lvl = (Story)obj;
                if (level - lvl.level > 1.0E-5)
                {
                    return 1;
                }
                else if (level - lvl.level < -1.0E-5)
                {
                    return -1;
                }

                if (sName != lvl.sName)       //compare string
                {
                    return 1;
                }

                return 0;
            }
        };

        //
        // MS command "LEVEL".
        //
        public class MSCmdStory : MSCmdBase
        {
            protected ArrayList m_cmdData;    // stories

            public MSCmdStory(string cmdName, string cmdComment, string cmdDesc)
                : base(cmdName, cmdComment, cmdDesc)
            {
                m_cmdData = new ArrayList();
            }

            /// <summary>
            /// Rejects a level within 1.0e-3 of any stored elevation and returns false, keeping the
            /// first name given for that height; otherwise it appends the level in call order.
            /// Example: with 3.0 stored, 3.0005 is rejected and 3.002 is added. This tolerance is
            /// looser than the 1.0E-5 used in CompareTo.
            /// </summary>
            public bool addStory(string sName, double level, bool bFLDIAP, int revitID)
            {
                foreach (Story story in m_cmdData)
                {
                    if (Math.Abs(story.level - level) < 1.0e-3)
                    {
                        return false;
                    }
                }

                m_cmdData.Add(new Story(sName, level, bFLDIAP, revitID));

                return true;
            }

            public override void writeCmd(StreamWriter sw)
            {
                if (m_cmdData.Count == 0) return;

                sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
                sw.WriteLine(m_cmdDesc);//header

                IEnumerator ienum = m_cmdData.GetEnumerator();
                while (ienum.MoveNext())
                {
                    Story lvl = (Story)ienum.Current;
                    // The elevation is scaled by LengthRatio. The five trailing zeros are fixed
                    // literal fields written after the Revit id.
                    sw.WriteLine("   {0},  {1},  {2},  {3}, 0, 0, 0, 0, 0", lvl.sName/*level name*/, lvl.level*RevitToMS.unitConversion.LengthRatio/*elevation*/,
                        ((lvl.bFLDIAP) ? "YES" : "NO"), lvl.revitID );
                }

                sw.WriteLine(" ");
            }
        }

        /// <summary>
        /// One master node with the slave nodes tied to it. iArrSNode is a reference, so copies of
        /// the struct made by foreach still share the stored list and can extend it.
        /// </summary>
        public struct RigidLink
        {
            public int iMNode;
            public string sDOF;
            public ArrayList iArrSNode;
            public string sGroup;

            /// <summary>
            /// Every link starts fully tied as '111111' with an empty group, and its list starts
            /// with the first slave.
            /// </summary>
            public RigidLink(int iMNode, int iSNode)
            {
                sDOF = "111111";
                this.iMNode = iMNode;
                this.iArrSNode = new ArrayList();
                iArrSNode.Add(iSNode);
                sGroup = "";
            }
        };

        //
        // MS command "RIGID".
        //
        public class MSCmdRigidLink : MSCmdBase
        {
            protected ArrayList m_cmdData;		// rigid links

            public MSCmdRigidLink(string cmdName, string cmdComment, string cmdDesc)
                : base(cmdName, cmdComment, cmdDesc)
            {
                m_cmdData = new ArrayList();
            }

            /// <summary>
            /// Merges a master/slave pair into the stored links. An existing master gains the slave
            /// unless the slave is already listed, and a pair whose reverse is already stored is
            /// dropped. Example: with 5 -&gt; {7} stored, adding (5, 8) gives 5 -&gt; {7, 8},
            /// adding (7, 5) changes nothing, and adding (9, 7) creates 9 -&gt; {7}.
            /// </summary>
            public void addRigidLink(int iMNode, int iSNode)
            {
                foreach (RigidLink rg in m_cmdData)
                {
                    if( iMNode == rg.iMNode )  {
                        foreach( int slave in rg.iArrSNode ) {
                            if( iSNode == slave ) {
                                return;
                            }
                        }
                        // rg is a copy, but the Add goes to the shared ArrayList, so the stored
                        // link gains the slave.
                        rg.iArrSNode.Add(iSNode);
                        return;
                    }
                    // Reached only for a link with a different master. It skips the pair when
                    // iMNode is that link's slave and iSNode is its master.
                    foreach( int slave in rg.iArrSNode ) {
                        if( slave == iMNode && iSNode == rg.iMNode ) {
                            return;
                        }
                    }
                }
                // No stored link matched, so the pair starts a new master entry at the end of the
                // list.
                m_cmdData.Add(new RigidLink(iMNode, iSNode));
            }

            public override void writeCmd(StreamWriter sw)
            {
                if (m_cmdData.Count == 0) return;

                sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
                sw.WriteLine(m_cmdDesc);

                IEnumerator ienum = m_cmdData.GetEnumerator();

                while (ienum.MoveNext())
                {
                    RigidLink rg = (RigidLink)ienum.Current;
                    // The row layout is the master, the DOF mask, the slaves separated by spaces,
                    // then the group. For example, '   5,  111111, 7 8,  ' with an empty group.
                    sw.Write("   {0},  {1},", rg.iMNode, rg.sDOF );

                    foreach(int slaveno in rg.iArrSNode )
                    {
                        sw.Write(" {0}", slaveno );
                    }

                    sw.WriteLine(",  {0}", rg.sGroup );
                }

                sw.WriteLine(" ");
            }
        }

        /// <summary>
        /// A grid line given by a name and four values, written as X1, X2, Y1, Y2 after each value
        /// is scaled by LengthRatio.
        /// </summary>
        public struct GridLine
        {
            public string glName;
            public double X1, X2, Y1, Y2;
            public GridLine(string glName, double X1, double X2, double Y1, double Y2)
            {
                this.glName = glName;
                this.X1 = X1; this.X2 = X2; this.Y1 = Y1; this.Y2 = Y2;
            }
            public GridLine(GridLine gl)
            {
                this.glName = gl.glName;
                this.X1 = gl.X1; this.X2 = gl.X2; this.Y1 = gl.Y1; this.Y2 = gl.Y2;
            }
        };

        //
        // MS command "GRIDLINE".
        //
        public class MSCmdGridLine : MSCmdBase
        {
            protected ArrayList m_cmdData;		    // grid lines

            public MSCmdGridLine(string cmdName, string cmdComment, string cmdDesc)
                : base(cmdName, cmdComment, cmdDesc)
            {
                m_cmdData = new ArrayList();
            }

            /// <summary>
            /// Appends without checking for repeated names.
            /// </summary>
            public void addGridLine(string glName, double X1, double X2, double Y1, double Y2)
            {
                m_cmdData.Add(new GridLine(glName, X1, X2, Y1, Y2));
            }

            public override void writeCmd(StreamWriter sw)
            {
                if (m_cmdData.Count == 0) return;

                sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
                sw.WriteLine(m_cmdDesc);

                IEnumerator ienum = m_cmdData.GetEnumerator();
                while (ienum.MoveNext())
                {
                    GridLine gl = (GridLine)ienum.Current;
                    sw.WriteLine("   {0},  {1},  {2},  {3},  {4}", gl.glName, gl.X1 * RevitToMS.unitConversion.LengthRatio
                        , gl.X2 * RevitToMS.unitConversion.LengthRatio, gl.Y1 * RevitToMS.unitConversion.LengthRatio, gl.Y2 * RevitToMS.unitConversion.LengthRatio);
                }

                sw.WriteLine(" ");
            }
        }

        /// <summary>
        /// Release data for element iEl: a flag string and six values for each of the ends i and j,
        /// plus bValue and group.
        /// </summary>
        public struct FrameRls
        {
            public int iEl;
            public bool bValue;
            public string flag_i;
            public double Fxi, Fyi, Fzi, Mxi, Myi, Mzi;
            public string flag_j;
            public double Fxj, Fyj, Fzj, Mxj, Myj, Mzj;
            public string group;
            public FrameRls(int iEl, bool bValue, string flag_i, double Fxi, double Fyi, double Fzi, double Mxi, double Myi, double Mzi, string flag_j, double Fxj, double Fyj, double Fzj, double Mxj, double Myj, double Mzj, string group)
            {
                this.iEl = iEl;
                this.bValue = bValue;
                this.flag_i = flag_i; this.flag_j = flag_j;
                this.Fxi = Fxi; this.Fyi = Fyi; this.Fzi = Fzi;
                this.Mxi = Mxi; this.Myi = Myi; this.Mzi = Mzi;
                this.Fxj = Fxj; this.Fyj = Fyj; this.Fzj = Fzj;
                this.Mxj = Mxj; this.Myj = Myj; this.Mzj = Mzj;
                this.group = group;
            }
        };

        //
        // MS command "MEMBER ASSIGN/DELETE".
        //

        public class MSCmdFrameRls : MSCmdBase
        {
            /// <summary>
            /// Releases are kept in the order they were added.
            /// </summary>
            protected ArrayList m_cmdData;

            public MSCmdFrameRls(string cmdName, string cmdComment, string cmdDesc)
                : base(cmdName, cmdComment, cmdDesc)
            {
                m_cmdData = new ArrayList();
            }

            /**
             * Add release member to the command
             */
            public void addFrameRls(int iEl, bool bValue, string flag_i, double Fxi, double Fyi, double Fzi, double Mxi, double Myi, double Mzi, string flag_j, double Fxj, double Fyj, double Fzj, double Mxj, double Myj, double Mzj, string group)
            {
                m_cmdData.Add(new FrameRls(iEl, bValue, flag_i, Fxi, Fyi, Fzi, Mxi, Myi, Mzi, flag_j, Fxj, Fyj, Fzj, Mxj, Myj, Mzj, group));
            }

            /**
             * Add release member to the command
             */
            public void addFrameRls(FrameRls fr)
            {
                m_cmdData.Add(fr);
            }

            /**
             * Write generic release member to the command
             */
            public override void writeCmd(StreamWriter sw)
            {
                // The output row carries only the element number and the two end flag strings; the
                // numeric values, bValue and group are kept in memory only.
                if (m_cmdData.Count == 0) return;

                sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);

                sw.WriteLine(m_cmdDesc);

                IEnumerator ienum = m_cmdData.GetEnumerator();
                while (ienum.MoveNext())
                {
                    FrameRls fr = (FrameRls)ienum.Current;
                    sw.WriteLine("   {0},  {1},  {2}", fr.iEl, fr.flag_i, fr.flag_j);
                }
                sw.WriteLine(" ");
            }
        }
    }
}
