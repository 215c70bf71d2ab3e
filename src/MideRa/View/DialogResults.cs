namespace MideRa.View
{
    /// <summary>
    /// How a modal window was closed. A window closed without a button keeps OK, the default.
    /// </summary>
    public enum WndResult
    {
        OK = 0,
        Cancel
    }

    /// <summary>
    /// The answer to a name clash while files are added or moved.
    /// </summary>
    public enum AddResult
    {
        NotDefined,
        Replace,
        ReplaceAll,
        Leave,
        LeaveAll,
        Cancel
    }
}
