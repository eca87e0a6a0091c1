// Stand-in for the AndroidStatusBar script (Android window flags): the values are only stored.
public class AndroidStatusBar
{
    public enum States
    {
        Unknown,
        Visible,
        VisibleOverContent,
        TranslucentOverContent,
        Hidden
    }

    public static bool dimmed { get; set; }

    public static States statusBarState { get; set; }
}
