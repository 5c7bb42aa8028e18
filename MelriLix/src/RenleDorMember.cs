/*
 * Records a primary element number with a reserved flag and a list of sub-element numbers.
 */
using System.Collections;

namespace MelriLix
{
    public struct RenleDorMember
    {
        public int iPrimElmNo;
        public bool bReserv;
        public ArrayList subElmList;

        public RenleDorMember(int no)
        {
            iPrimElmNo = no;
            bReserv = false;
            // ArrayList is a reference type, so copies of this struct share one sub-element list.
            // A struct made with the default constructor has a null list, and AddSubEleList then
            // throws.
            subElmList = new ArrayList();
        }
        public void AddSubEleList(int no)
        {
            this.subElmList.Add(no);
        }
    }
}
