namespace SolneDex.Bubble
{
    /// <summary>
    /// The build's settings: a release build.
    /// </summary>
    public class AppInfo
    {
        public static readonly AppInfo Instance = new AppInfo();

        public bool m_isDebug = false;

        public static string GetAdjustId()
        {
            return "bubble_shooter";
        }
    }
}
