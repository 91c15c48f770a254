namespace TwentyTwentyFive.Movement
{
    /// <summary>
    /// How the piece rests on the board: upright on one cell, or on its side across two.
    /// </summary>
    public enum Orientation
    {
        Standing,
        Lying
    }
}
