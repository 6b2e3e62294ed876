namespace QuaviTix
{
    /// <summary>
    /// The shape of a PathInfo, worked out from its points.
    /// </summary>
    public enum PathType
    {
        VerticalLine,
        HorizontalLine,
        SlopedLine,
        Circle,
        Bezier,
        BezierCurve,
        ThreePointArc
    }
}
