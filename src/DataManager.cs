// おまけシーンではアニメーションイベントを無視する
public class DataManager
{
    /// <summary>
    /// Static, so one value is shared across all scenes for the whole run.
    /// </summary>
    public static bool ignoreAnimationEvents;
}
