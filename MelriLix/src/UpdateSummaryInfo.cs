/*
 * Counts outcomes of an analytical model update: default and skipped sections, added and deleted
 * members, and edits by kind in EditedMembers.
 */
namespace MelriLix
{
    public struct UpdateSummaryInfo
    {
        public struct EditedMembers
        {
            public int NumDefaultSectionEdits;
            public int NumSectionIdEdits;
            public int NumRotationEdits;
            public int NumEndPointEdits;
        }

        public int NumDefaultSections;
        public int NumSkippedSections;
        public int NumMembersDeleted;
        public int NumMembersAdded;
        public EditedMembers Edit;

        /// <summary>
        /// Sums the four edit counters; added and deleted members are not included.
        /// </summary>
        public int TotalEditMem()
        {
            return Edit.NumSectionIdEdits + Edit.NumDefaultSectionEdits + Edit.NumRotationEdits + Edit.NumEndPointEdits;
        }
    }
}
