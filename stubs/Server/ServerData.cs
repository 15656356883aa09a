// A plain stand-in for the game's servers: finds the data shipped with the main code (Data/) and
// loads the shared DataConfig from Data/Snake, as the servers' own rules need it (prices, rewards).
namespace StubServer
{
    using System;
    using System.IO;
    using DevCommon.Snake.Config;
    using Snake.Protocol;

    public static class ServerData
    {
        /// <summary>The folder holding Data/, found upwards from this program's folder.</summary>
        public static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "Data", "Snake")))
                dir = dir.Parent;
            if (dir == null) throw new DirectoryNotFoundException("Data/Snake above " + AppDomain.CurrentDomain.BaseDirectory);
            return dir.FullName;
        }

        /// <summary>DataConfig.Initailize over Data/Snake; dataConfigXml replaces DataConfig.xml where given.</summary>
        public static void LoadDataConfig(string root, string dataConfigXml = null)
        {
            string snake = Path.Combine(root, "Data", "Snake");
            Func<string, string> text = name => File.ReadAllText(Path.Combine(snake, name + ".xml"));
            Func<string, byte[]> bytes = name => File.ReadAllBytes(Path.Combine(snake, name + ".bytes"));
            ProtocolModule.Initailize();
            DataConfig.Initailize(dataConfigXml ?? text("DataConfig"), text("SnakeSkinTemplate"), text("GameModeTemplate"),
                bytes("InfectWorldTemplate"), bytes("ItemWorldTemplate"), bytes("SurvivalWorldTemplate"),
                bytes("TraditionWorldTemplate"), bytes("VipWorldTemplate"), text("PlayerNameTemplate"),
                text("ItemTemplate"), text("DropItemTemplate"), text("ShopItemTemplate"), text("SignTemplate"),
                text("AchievementTemplate"), text("PayTemplate"), text("ActiveTemplate"));
        }
    }
}
