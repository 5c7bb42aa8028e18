/*
 * Pairs a Revit element id with a type string and a number. Pairs are ordered first by type
 * string, using the current culture's string comparison, and then by ascending number, so sorted
 * lists group elements by type.
 */
using System;
using Autodesk.Revit.DB;
namespace MelriLix
{
    public struct MelriLixElementMap : IComparable
    {
        public ElementId m_idRevitElementID;
        public int m_iMSNumber;
        public string m_sMSType;

        public MelriLixElementMap(ElementId idRevitElementID,int iMSNumber,string sMSType)
        {
            m_idRevitElementID = idRevitElementID;
            m_iMSNumber = iMSNumber;
            m_sMSType = sMSType;
        }

        public int CompareTo(object obj)
        {
            // Throws if obj is not a MelriLixElementMap.
            MelriLixElementMap rhs = (MelriLixElementMap)obj;

            int iCompare = m_sMSType.CompareTo(rhs.m_sMSType);
            if (0 == iCompare)
            {
                // For equal types the difference of the numbers decides: 3 against 7 gives -4, so
                // the first sorts earlier.
                iCompare = this.m_iMSNumber - rhs.m_iMSNumber;
            }

            return iCompare;
        }
    }
}
