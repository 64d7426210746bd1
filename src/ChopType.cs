namespace QuanoNia
{
    /// <summary>
    /// Type of a cut: which coordinate its crossings are (X for a horizontal cut line, Y for a 
    /// vertical one) and the direction its closing segments run along the line.
    /// </summary>
    internal enum ChopType
    {
        NegativeX = 0,
        PositiveX = 1,
        NegativeY = 2,
        PositiveY = 3,
        chopLeftFromRight = NegativeX,
        chopRightFromLeft = PositiveX,
        chopBelowFromAbove = NegativeY,
        chopAboveFromBelow = PositiveY
    }
}
