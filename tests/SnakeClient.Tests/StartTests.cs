/*
 * Checks start-up: with the shipped data the client reaches the login screen with no errors
 * logged. With a temporary resource folder whose manifest names a bundle the server lacks, the
 * download step logs the failure and the login screen never shows.
 */
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartWalksIndulgeAndResourcesToTheLoginScreen()
    {
        using (var run = new ClientRun())
        {
            Assert.NotNull(run.StepUntil(() => ClientRun.Shown<LoginPanel>()));
            Assert.True(Client.Main.Instance.IsInitDataConfig);
            Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
        }
    }

    [Fact]
    public void ResourceMissingOnTheServerIsReported()
    {
        // A resource folder whose file list names a bundle that the server doesn't have.
        var data = Path.Combine(Path.GetTempPath(), "snake-res-" + System.Guid.NewGuid().ToString("N"));
        // Only three files are copied from the shipped Android data, and the bundle manifest is
        // then written by hand.
        var android = Path.Combine(data, "ResServer", "Android");
        Directory.CreateDirectory(Path.Combine(android, "apk"));
        foreach (var f in new[] { "apk/apkVer.txt", "version.txt", "GameAssetBunldeManifest.txt" })
            File.Copy(Path.Combine(TestData.Root, "Data", "ResServer", "Android", f), Path.Combine(android, f));
        // The manifest names a single bundle, "missing", which the folder does not contain.
        File.WriteAllText(Path.Combine(android, "AssetBundleFieMainfest.txt"), "{\"AssetBundleVers\": [{\"Name\": \"missing\", \"Ver\": 1}]}");
        // The temporary folder is deleted even if the run throws.
        try
        {
            using (var run = new ClientRun(data))
            {
                // Waits for the downloader's log line, which marks the missing bundle as reported.
                run.StepUntil(() => run.Log.FirstOrDefault(l => l.Contains("ResourceVerProcess.DownloaderSignFile")));
                Assert.Null(ClientRun.Shown<LoginPanel>());
            }
        }
        finally { Directory.Delete(data, true); }
    }
}
