/*
 * Gives each supported section shape a fixed integer code, running without gaps from none = 0 to
 * 28, so a shape can be stored, read back or compared as a plain number.
 */
namespace MelriLix
{
    public enum ESectionShape
    {
        /// <summary>
        /// none is 0, so a new or default ESectionShape value reads as none.
        /// </summary>
        none = 0,
        steelISection = 1,
        steelCHS = 2,
        steelSHS = 3,
        steelEqAng = 4,
        steelEqAngLL = 5,
        steelUnEqAng = 6,
        steelUnEqAngLLBB = 7,
        steelUnEqAngSLBB = 8,
        steelChnl = 9,
        steelRound = 10,
        steelSquare = 11,
        steelTSection = 12,
        steelASB = 13,
        steelPlatedISection = 14,
        steelCellular = 15,
        steelCellularStartDist = 16,
        steelFlatPlate = 17,
        concRectSection = 18,
        concTSection = 19,
        concLSection = 20,
        concCircular = 21,
        timberRectangular = 22,
        timberCircular = 23,
        steelIDouble = 24,
        steelChanBBDouble = 25,
        steelChanTTDouble = 26,
        steelSHSDouble = 27,
        steelTeeDouble = 28,     
    }
}
