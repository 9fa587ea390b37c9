namespace BrataRen.Framework.Core.App {
    /// <summary>
    /// The environment a GG app is built for; GGApp.Environment follows it.
    /// </summary>
    public enum GGMode {
        PRODUCTION,
        STAGING,
        DEVELOPMENT,
        TEST
    }
}
