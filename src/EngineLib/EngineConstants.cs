namespace EngineLib
{
    /// <summary>
    /// Project kinds. prjDataRecord imports the disc's tree and adds to it; it has the value of
    /// EditProjectTypeOption.Clear, which DataDevicePage forces for a used write-once disc.
    /// </summary>
    public enum TypeProject
    {
        prjDataRecord = 1
    }

    /// <summary>
    /// Passed to IPhysicalDevice.GetDeviceInfo: the top-level disc, with its media info.
    /// </summary>
    public enum TypeDiscType
    {
        diTopLevelDisc = 0
    }

    /// <summary>
    /// Results that IMediaProcessLogHandler.OnFinish reports; 0 is success.
    /// </summary>
    public static class DTERR_ENUM
    {
        public const int DTERR_SUCCEEDED = 0;
    }

    /// <summary>
    /// Ids in the engine's language tables of the strings the wizards show by name.
    /// </summary>
    public static class ErrorLocalization
    {
        public enum txts
        {
            WIZARD_COPY_DISC_TITLE = 8195,
            WIZARD_DEVICE_PROP_BUTTON = 8312,
            WIZARD_DEVICES_PROP_PAGE_HEAD = 8436,
            WIZARD_NO_PASS = 8441,
            WIZARD_ERROR_PASSWORD = 8442,
            WIZARD_IMAGE_MDF_MDS_DESCR_FILE_MASK = 8443,
            WIZARD_IMAGE_MDX_DESCR_FILE_MASK = 8444,
            WIZARD_IMAGE_ISO_DESCR_FILE_MASK = 8445,
            WIZARD_IMAGE_APE_DESCR_FILE_MASK = 8446
        }
    }
}
