namespace MideRa
{
    /// <summary>
    /// The wizard a start argument asks for (App.showProject), and the kind of each wizard.
    /// </summary>
    public enum ProjectType
    {
        BurnData,
        BurnImage,
        BurnAudio,
        GrabDisc,
        CopyDisc,
        EraseDisc,
        BurnProtected,
        BurnBootable
    }
}
