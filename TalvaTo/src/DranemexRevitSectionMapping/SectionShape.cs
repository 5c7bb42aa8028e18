/*
 * Declares one enum naming steel, concrete and timber section shapes, with None as its first
 * entry.
 */
namespace DranemexRevitSectionMapping
{
    public enum SectionShape
    {
        /// <summary>
        /// None gets the default value 0, so an unset SectionShape field reads as None.
        /// </summary>
        None,
        SteelISection,
        SteelCHS,
        SteelSHS,
        SteelEqAng,
        SteelEqAngLL,
        SteelUnEqAng,
        SteelUnEqAngLLBB,
        SteelUnEqAngSLBB,
        SteelChnl,
        SteelRound,
        SteelSquare,
        SteelTSection,
        SteelASB,
        SteelPlatedISection,
        SteelCellular,
        SteelCellularStartDist,
        SteelFlatPlate,
        ConcRectSection,
        ConcTSection,
        ConcLSection,
        ConcCircular,
        TimberRectangular,
        TimberCircular,
        /// <summary>
        /// Values are implicit and follow declaration order, so inserting or reordering members
        /// shifts the numbers of every later member.
        /// </summary>
        SteelIDouble,
        SteelChanBBDouble,
        SteelChanTTDouble,
        SteelSHSDouble,
        SteelTeeDouble,
    }
}
