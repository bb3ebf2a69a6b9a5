namespace MelveVo.Plugin.Misc.CMSManager
{
    public static class CMSManagerDefaults
    {
        public static string RootSeNameDefault => "";

        public static int RootEntityId => 1;

        public static string HomePageTopicSystemName => "";

        public static string HomePageTopicDefaultBody => "";
    }
}
