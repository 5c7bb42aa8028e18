namespace MelriLix
{
    /// <summary>
    /// A point of an analysis surface in analysis units; the default is the origin.
    /// </summary>
    public struct MsPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public MsPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
