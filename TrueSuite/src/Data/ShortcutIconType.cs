namespace TrueSuite.Data
{
    /// <summary>
    /// Where a shortcut's icon comes from: shipped with the program, downloaded from its site (of
    /// any size, so the dock centres it), or the icon the shell gives the file it points to.
    /// </summary>
    public enum ShortcutIconType
    {
        Preloaded,
        DownLoaded,
        Associated
    }
}
