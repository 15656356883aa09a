using StubServer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The data shipped with the main code, loaded as the server stand-in loads it.</summary>
static class TestData
{
    public static readonly string Root = ServerData.FindRoot();

    public static string Text(string name) { return System.IO.File.ReadAllText(System.IO.Path.Combine(Root, "Data", "Snake", name + ".xml")); }

    public static void LoadDataConfig(string dataConfigXml = null) { ServerData.LoadDataConfig(Root, dataConfigXml); }
}
