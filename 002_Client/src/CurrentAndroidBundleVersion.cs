/// <summary>
/// Holds the bundle version as a fixed read-only string.
/// </summary>
public static class CurrentAndroidBundleVersion {
    public static readonly string Version = "1.02";
}
