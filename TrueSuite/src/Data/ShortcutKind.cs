namespace TrueSuite.Data
{
    /// <summary>
    /// The category of a shortcut. The quick launch filter lists them in this order, each under
    /// its "EnumCategory" + name resource. Application, Action and Folder are local shortcuts;
    /// every other kind is a website.
    /// </summary>
    public enum ShortcutKind
    {
        Finance,
        Games,
        NewsMedia,
        Personal,
        ServiceProvider,
        Shopping,
        Social,
        VeriSignVIP,
        Application,
        Action,
        Folder
    }
}
