/*
 * Folder prefixes for config XML, config buffers, UI prefabs and effect prefabs.
 */
namespace Client
{
    using System;

    internal class AssetPathConstant
    {
        public const string ConfigXmlPath = "DataConfig/Xml/";
        public const string ConfigBufferPath = "DataConfig/Buffer/";
        public const string UIRootPath = "UI/Prefabs/";
        public const string FxPath = "Effects/Prefabs/";
    }
}
