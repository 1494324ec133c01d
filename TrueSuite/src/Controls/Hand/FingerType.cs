namespace TrueSuite.Controls.Hand
{
    /// <summary>
    /// The fingers, with the numeric values of BioLayConvert.teTM_FINGER_INDEX: the code casts one
    /// into the other. A finger's bit in ShortcutItem.MacroFinger is 1 shifted left by its value.
    /// </summary>
    public enum FingerType
    {
        RightThumb = 1,
        RightIndex = 2,
        RightMiddle = 3,
        RightRing = 4,
        RightPinky = 5,
        LeftThumb = 6,
        LeftIndex = 7,
        LeftMiddle = 8,
        LeftRing = 9,
        LeftPinky = 10
    }
}
