namespace CalneRo;

/// <summary>
/// What .NET 6+ generates for a Windows Forms app, reduced to the calls that apply to net48.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
