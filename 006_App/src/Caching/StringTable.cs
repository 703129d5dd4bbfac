namespace Caching
{
    /// <summary>
    /// The names of a renderer profile's settings. Their texts are hidden like the other tables.
    /// Each constant holds its own name.
    /// </summary>
    internal static class StringTable
    {
        internal const string Text10 = "Text10", Text11 = "Text11", Text22 = "Text22", Text23 = "Text23", Text24 = "Text24",
            Text25 = "Text25", Text26 = "Text26", Text27 = "Text27", Text28 = "Text28", Text29 = "Text29", Text30 = "Text30",
            Text31 = "Text31", Text32 = "Text32", Text33 = "Text33", Text34 = "Text34", Text36 = "Text36", Text38 = "Text38",
            Text39 = "Text39", Text45 = "Text45", Text54 = "Text54", Text55 = "Text55", Text56 = "Text56", Text57 = "Text57",
            Text58 = "Text58", Text59 = "Text59", Text61 = "Text61", C3AAducOXm = "C3AAducOXm";

        internal static class FallbackStrings
        {
            internal const string PrimaryLabel = "PrimaryLabel", SecondaryLabel = "SecondaryLabel";
        }
    }
}
