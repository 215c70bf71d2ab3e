namespace MideRa.ViewModel
{
    /// <summary>
    /// What happens to a used disc. DataDevicePage takes each option's list position as its value.
    /// </summary>
    public enum EditProjectTypeOption
    {
        CheckAdd = 0,
        Clear = 1
    }

    public enum EditFinalizeOption
    {
        Off = 0
    }
}
