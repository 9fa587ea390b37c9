namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// The game's ad ids in a test environment.
    /// </summary>
    public static class TestAdConfig
    {
        public const string REWARDED_VID = "TEST_REWARDED_VID";
    }
}
