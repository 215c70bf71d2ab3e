namespace DTEngine
{
    public static class Version
    {
        //product name
        public const string PRODUCT_NAME = "Obtanix Pro";
        public const string PRODUCT_NAME_DRIVER = "DAEMON Tools";//Common Driver Name
        public const string PRODUCT_ID = "ABPro";

        public const int VERSION_MAJOR = 3;
        public const int VERSION_MINOR = 2;
        public const int VERSION_RELEASE = 0;
        public const int VERSION_BUILD = 198;
        /// <summary>
        /// This string is kept in step with the four numbers above by hand, with the build padded
        /// to four digits: 3, 2, 0 and 198 give 3.2.0.0198.
        /// </summary>
        public const string VERSION_STRING = "3.2.0.0198";

        /// <summary>
        /// This string carries VERSION_RELEASE_DRIVER 1 and DRIVER_BUILD 282 padded to four digits,
        /// and the USB string below carries USB_DRIVER_BUILD 105 the same way.
        /// </summary>
        public const string DRIVER_VERSION_STRING = "5.0.0001.0282";
        public const string USB_DRIVER_VERSION_STRING = "1.0.0001.0105";

        public const int VERSION_RELEASE_DRIVER = 1;
        public const int DRIVER_BUILD = 282;
        public const int USB_DRIVER_BUILD = 105;

        public const string TOOLBAR_VERSION_STRING = "1.1.9";

        //sub product type
        public const int OBTANIX = 1; 
        public const int OBTANIX_PRO = 1; 
        //copyright
        public const string STR_COPYRIGHT = "© 2007-2013 JalraLia Ltd.";
    }
}
