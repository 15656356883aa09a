/*
 * Checks that template parsing refuses an unknown attribute or a template failing its own check,
 * that DataConfig refuses a value outside its limits and reads decimals whatever the thread
 * culture, and that a battle message survives the protocol serializer. The DataConfig tests change
 * the shared DataConfig.Instance, and each reloads the shipped data with TestData.LoadDataConfig
 * in a finally block so that later tests start from it.
 */
using System;
using Common.Config;
using DevCommon.Message.Battle;
using DevCommon.Snake.Config.Snake;
using ProtocolBufferSerializer;
using Snake.Protocol;
using Xunit;

public class ConfigAndProtocolTests
{
    [Fact]
    public void TemplateFileWithAnUnknownAttributeIsRefused()
    {
        var xml = "<SnakeSkinTemplates><SnakeSkinTemplate Id=\"1\" Name=\"A\" Colour=\"red\"/></SnakeSkinTemplates>";
        // Assert.Throws matches this exact exception type, not a subclass, and the message has to
        // name the unknown attribute.
        var e = Assert.Throws<ArgumentNullException>(() => new ParseContainer<SnakeSkinTemplate>(xml));
        Assert.Contains("Colour", e.Message);
    }

    [Fact]
    public void TemplateThatFailsItsCheckIsRefused()
    {
        var xml = "<SnakeSkinTemplates><SnakeSkinTemplate Id=\"1\" Name=\"A\" BodyResources=\"B\" TailResource=\"T\" DeadEnergyResources=\"D\"/></SnakeSkinTemplates>";
        var e = Assert.Throws<NotSupportedException>(() => new ParseContainer<SnakeSkinTemplate>(xml));
        Assert.Contains("HeadResource", e.Message);
    }

    [Fact]
    public void DataConfigOutOfItsLimitsIsRefused()
    {
        try
        {
            // If the shipped text does not contain JointNum="10" exactly, Replace changes nothing
            // and the expected throw does not happen.
            var xml = TestData.Text("DataConfig").Replace("JointNum=\"10\"", "JointNum=\"2\"");
            var e = Assert.Throws<NotSupportedException>(() => TestData.LoadDataConfig(xml));
            Assert.Contains("JointNum", e.Message);
        }
        finally
        {
            TestData.LoadDataConfig();
        }
    }

    [Fact]
    public void DataConfigReadsItsDecimalsWhereACommaIsTheDecimalSign()
    {
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        try
        {
            // de-DE writes one half as 0,5, so the assertion below passes only if the loader
            // parses numbers without regard to the thread culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            TestData.LoadDataConfig();
            Assert.Equal(0.5f, DevCommon.Snake.Config.DataConfig.Instance.MinRadius);
        }
        finally
        {
            // The culture is put back before the reload, so the config that other tests use is
            // parsed under the culture they run with.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            TestData.LoadDataConfig();
        }
    }

    [Fact]
    public void MessageRoundTripsThroughTheSerializer()
    {
        ProtocolModule.Initailize();
        var sent = new RecvSnakeMessage { Id = 7, Pos = new FVector2Message { X = 1.5f, Y = -2f }, Dir = new FVector2Message { X = 0f, Y = 1f } };
        var got = ProtocolMessageSeriablizer.Serialize(sent).Deserialize<RecvSnakeMessage>();
        Assert.Equal(7u, got.Id);
        Assert.Equal(1.5f, got.Pos.X);
        Assert.Equal(-2f, got.Pos.Y);
        Assert.Equal(1f, got.Dir.Y);
    }
}
