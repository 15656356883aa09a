/*
 * Builds config objects from XML text by reflection over System.Xml.Serialization attributes. The
 * public ParseXml<T> loads the document and hands it to the Type-based ParseXml, which sends array
 * types to ParseArray and class types to the three member handlers; both paths recurse by copying
 * a child element into its own XmlDocument so it becomes the root. Objects are never created
 * through reflection: a type is looked up to its number in s_knownTypes and
 * ActivatorCreateInstance switches on that number. Attribute values become field values through
 * ParseText, which handles primitives, their arrays, enums and strings.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml;
using System.Reflection;
using System.Globalization;
using System.Xml.Serialization;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using DevCommon.Snake.Config.GameEntry;

namespace Xml.Parse {
    /// <summary>
    /// 标记此类型为XML文件键
    /// </summary>
    public class XmlKeyAttribute : Attribute {
        public XmlKeyAttribute() { }
    }

    /// <summary>
    /// 标记可包含的类型
    /// </summary>
    public class XmlContainTypeAttribute : Attribute {
        /// <summary>
        /// Lists the derived types whose elements may appear in an array of the marked element
        /// type; ParseArray reads it from that element type.
        /// </summary>
        private Type[] m_type;

        public XmlContainTypeAttribute(params Type[] type) {
            m_type = type;
        }
        public Type[] Type { get { return m_type; } }
    }


    public class ParseXmlUtility {
        static ParseXmlUtility s_intance;
        /// <summary>
        /// Shared instance, created on first access; the class holds no per-parse instance state.
        /// </summary>
        internal static ParseXmlUtility Intance {
            get {
                if (s_intance == null)
                    s_intance = new ParseXmlUtility();
                return s_intance;
            }
        }

        #region Static Value
        //需要发布的时候删除子类预留ID， 因为iOS不支持动态类创建
        private static readonly Dictionary<Type, uint> s_knownTypes;

        /// <summary>
        /// Maps each creatable config type to a number that the switch in ActivatorCreateInstance
        /// must repeat, so a new type needs the same number in both places or creation throws.
        /// Adding the same type twice throws during type initialization, which makes the whole
        /// class unusable.
        /// </summary>
        static ParseXmlUtility() {
            #region Elements_Inherit
            s_knownTypes = new Dictionary<Type, uint>();
            s_knownTypes.Add(typeof(DataConfig), 1);
            s_knownTypes.Add(typeof(SnakeSkinTemplate), 2);
            s_knownTypes.Add(typeof(DecorateTemplate), 3);
            s_knownTypes.Add(typeof(GameModeTemplate), 4);
            s_knownTypes.Add(typeof(GameModeTemplate.Circle), 5);
            s_knownTypes.Add(typeof(PlayerNameTemplate), 6);
            s_knownTypes.Add(typeof(PlayerNameTemplate.PlayName), 7);
            s_knownTypes.Add(typeof(ItemTemplate), 8);
            s_knownTypes.Add(typeof(MagnetItemTemplate), 9);
            s_knownTypes.Add(typeof(GhostItemTemplate), 10);
            s_knownTypes.Add(typeof(ReverseDirectorItemTemplate), 11);
            s_knownTypes.Add(typeof(EnergyDrainItemTemplate), 12);
            s_knownTypes.Add(typeof(MissileItemTemplate), 13);
            s_knownTypes.Add(typeof(SurvivalGameModeTemplate), 14);
            s_knownTypes.Add(typeof(InfectGameModeTemplate), 15);
            s_knownTypes.Add(typeof(VipGameModeTemplate), 16);
            s_knownTypes.Add(typeof(SurvivalGameModeTemplate.Trigger), 17);
            s_knownTypes.Add(typeof(DropItemTemplate), 40);
            s_knownTypes.Add(typeof(CurrencyTypeTemplate), 41);
            s_knownTypes.Add(typeof(ShopItemTemplate), 60);
            s_knownTypes.Add(typeof(SkinDropItemTemplate), 61);
            s_knownTypes.Add(typeof(PackDropItemTemplate), 62);
            s_knownTypes.Add(typeof(CurrencyDropItemTemplate), 63);
            s_knownTypes.Add(typeof(ActiveItemTemplate), 64);
            s_knownTypes.Add(typeof(SignTemplate), 80);
            s_knownTypes.Add(typeof(SignTemplate.AccumulateTemplate), 81);
            s_knownTypes.Add(typeof(AchievementTemplate), 100);
            s_knownTypes.Add(typeof(ExpTemplate), 200);
            s_knownTypes.Add(typeof(ActiveTemplate), 300);
            s_knownTypes.Add(typeof(PayTemplate), 900);
            #endregion
        }


        /// <summary>
        /// Numbers, not types, pick the constructor, so parsing can create only the types
        /// registered above.
        /// </summary>
        private object ActivatorCreateInstance(Type type) {
            //为了适应iOS，不得不通过硬代码创建！
            switch (GetKeyImpl(type)) {
                case 1: return new DataConfig();
                case 2: return new SnakeSkinTemplate();
                case 3: return new DecorateTemplate();
                //gameMode
                case 4: return new GameModeTemplate();
                case 5: return new GameModeTemplate.Circle();
                //playname
                case 6: return new PlayerNameTemplate();
                case 7: return new PlayerNameTemplate.PlayName();
                case 8: return new ItemTemplate();
                case 9: return new MagnetItemTemplate();
                case 10: return new GhostItemTemplate();
                case 11: return new ReverseDirectorItemTemplate();
                case 12: return new EnergyDrainItemTemplate();
                case 13: return new MissileItemTemplate();
                case 14: return new SurvivalGameModeTemplate();
                case 15: return new InfectGameModeTemplate();
                case 16: return new VipGameModeTemplate();
                case 17: return new SurvivalGameModeTemplate.Trigger();
                case 40: return new DropItemTemplate();
                case 41: return new CurrencyTypeTemplate();
                case 60: return new ShopItemTemplate();
                case 61: return new SkinDropItemTemplate();
                case 62: return new PackDropItemTemplate();
                case 63: return new CurrencyDropItemTemplate();
                case 64: return new ActiveItemTemplate();
                case 80: return new SignTemplate();
                case 81: return new SignTemplate.AccumulateTemplate();
                case 100: return new AchievementTemplate();
                case 200: return new ExpTemplate();
                case 300: return new ActiveTemplate();
                case 900: return new PayTemplate();
                // Reached for key 0, which GetKeyImpl returns for any unregistered type, so an
                // unlisted type in the target structure stops the parse here.
                default: throw new ArgumentNullException("unknown type: " + type.Name);
            }
        }

        private uint GetKeyImpl(Type type) {
            if (type == null) throw new ArgumentNullException("type must have value in GetKeyImpl");
            uint key;
            // 0 is never a registered key, so it marks unknown types.
            if (s_knownTypes.TryGetValue(type, out key))
                return key;
            return 0;
        }
        #endregion

        #region Parse
        /// <summary>
        /// Arrays go to ParseArray; any other class is instantiated and each public instance member
        /// is passed to all three handlers, which ignore members lacking their attribute. Other
        /// types, such as value types, come back as null.
        /// </summary>
        private object ParseXml(Type type, XmlDocument xmlDocument) {
            object tObj = null;
            if (type.IsArray) {
                tObj = ParseArray(type, xmlDocument);
            }
            else if (type.IsClass) {
                tObj = ActivatorCreateInstance(type);
                // GetMembers also returns properties and methods; the handlers cast attributed
                // members to FieldInfo, so the XML attributes must sit on public fields.
                MemberInfo[] members = type.GetMembers(BindingFlags.Instance | BindingFlags.Public);
                foreach (var info in members) {
                    // Each XmlElement and each XmlAttribute member reapplies all root attributes,
                    // so those fields are set more than once with the same values.
                    ParseClassMemberInfo(info, type, xmlDocument, tObj);
                    ParseArrayMemberInfo(info, type, xmlDocument, tObj);
                    ParseAttributesMemberInfo(info, type, xmlDocument, tObj);
                }
            }
            return tObj;
        }

        private void ParseClassMemberInfo(MemberInfo member, Type type, XmlDocument xmlDocument, object objType) {
            if (!type.IsClass)
                return;
            object[] objs = member.GetCustomAttributes(typeof(XmlElementAttribute), true);
            if (objs.Length != 0) {
                //parse attribute
                XmlNodeList xmlNodes = xmlDocument.SelectNodes(xmlDocument.DocumentElement.Name);
                //单个类文件
                for (int i = 0; i < xmlNodes.Count; i++) {
                    // Every root attribute must match a named XmlAttribute field of the type, or
                    // GetFieldWithXmlAttributeAttribute throws.
                    for (int j = 0; j < xmlNodes[i].Attributes.Count; j++)
                        ParseAttributes(objType, type, xmlNodes[i].Attributes[j]);
                    //子类解析
                    if (!string.IsNullOrEmpty(xmlNodes[i].InnerXml)) {
                        string elementName = ((XmlElementAttribute)objs[0]).ElementName;
                        // The child is found by the attribute's ElementName, or by the field name
                        // when none was given, e.g. a field Mode with a bare [XmlElement] matches
                        // <Mode>.
                        XmlNode childNode = xmlNodes[i].SelectSingleNode(string.IsNullOrEmpty(elementName) ? member.Name : elementName);
                        if (childNode != null) {
                            XmlDocument temDocument = new XmlDocument();
                            // The child is copied into its own document so the recursive ParseXml
                            // sees it as the root, the form all handlers expect.
                            temDocument.LoadXml(childNode.OuterXml);
                            FieldInfo info = (FieldInfo)member;
                            object obj = ParseXml(info.FieldType, temDocument);
                            info.SetValue(objType, obj);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Has the same effect as the attribute step in ParseClassMemberInfo: any XmlAttribute
        /// member triggers parsing of every root attribute, not only the one it names.
        /// </summary>
        private void ParseAttributesMemberInfo(MemberInfo member, Type type, XmlDocument xmlDocument, object objType) {
            object[] objs = member.GetCustomAttributes(typeof(XmlAttributeAttribute), true);
            if (objs.Length != 0) {
                XmlNodeList xmlNodes = xmlDocument.SelectNodes(xmlDocument.DocumentElement.Name);
                //单个类文件
                for (int i = 0; i < xmlNodes.Count; i++) {
                    for (int j = 0; j < xmlNodes[i].Attributes.Count; j++)
                        ParseAttributes(objType, type, xmlNodes[i].Attributes[j]);
                }
            }
        }

        private void ParseArrayMemberInfo(MemberInfo member, Type type, XmlDocument xmlDocument, object objType) {
            object[] objs = member.GetCustomAttributes(typeof(XmlArrayAttribute), true);
            if (objs.Length != 0) {
                FieldInfo info = (FieldInfo)member;
                // The field receives whatever ParseArrayFromClass builds for the field's own type
                // from the XmlArray's ElementName.
                info.SetValue(objType, ParseArrayFromClass(type, info.FieldType,
                    xmlDocument,
                    ((XmlArrayAttribute)objs[0]).ElementName));
            }
        }

        /// <summary>
        /// Parse From Class
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fieldType"></param>
        /// <param name="xmlDocument"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        private object ParseArrayFromClass(Type type, Type fieldType, XmlDocument xmlDocument, string elementName) {
            // The path assumes the root element is named after the class; for a class DataConfig
            // with [XmlArray("Skins")] it selects DataConfig/Skins, and a root with another name
            // finds nothing.
            XmlNode node = xmlDocument.SelectSingleNode(type.Name + "/" + elementName);
            XmlDocument temDocument = new XmlDocument();
            try {
                // A missing node leaves node null, and the resulting exception is turned into an
                // ArgumentNullException naming the element.
                temDocument.LoadXml(node.OuterXml);
            }
            catch(Exception) {
                throw new ArgumentNullException("no such root " + elementName);
            }
            return ParseXml(fieldType, temDocument);
        }

        /// <summary>
        /// Parse From property
        /// </summary>
        /// <param name="type"></param>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        private object ParseArray(Type type, XmlDocument xmlDocument) {
            // Children of the root are matched to concrete types by tag name, then each is built
            // as an instance of that type and placed in an array of this element type.
            Type tType = type.GetElementType();
            //构建List类型的实体类
            Dictionary<Type, List<XmlElement>> dictionary = new Dictionary<Type, List<XmlElement>>();

            // Candidate tags start with the derived types listed by XmlContainTypeAttribute on the
            // element type.
            var listInheritType = tType.GetCustomAttributes(typeof(XmlContainTypeAttribute), true)
                .Select(s => ((XmlContainTypeAttribute)s).Type);
            List<Type> listType = new List<Type>();
            foreach (var lit in listInheritType)
                listType.AddRange(lit);
            if (!type.IsAbstract)
                listType.Add(tType);
            // A first pass counts the matching elements so the result array can be allocated at
            // its final size.
            int count = 0;
            //Parse Multiple Element (先解析继承实体 count size)
            foreach (Type tElementType in listType) {
                // Only direct children of the root whose tag equals a candidate's simple Name are
                // taken; e.g. under <Items>, <MagnetItemTemplate> becomes a MagnetItemTemplate,
                // and children with other tags are skipped.
                XmlNodeList nodes = xmlDocument.SelectNodes(xmlDocument.DocumentElement.Name + "/" + tElementType.Name);
                foreach (var node in nodes) {
                    List<XmlElement> elementList;
                    if (!dictionary.TryGetValue(tElementType, out elementList)) {
                        elementList = new List<XmlElement>();
                        dictionary.Add(tElementType, elementList);
                    }
                    elementList.Add((XmlElement)node);
                    count++;
                }
            }

            //构建数组
            Array tResult = Array.CreateInstance(tType, count);

            int index = 0;
            //XmlElement 解析为指定结构数组
            foreach (var pair in dictionary) {
                foreach (var element in pair.Value) {
                    // The object is created for the concrete tag type, not the array's element
                    // type, and stored before its fields are filled; later writes still reach it
                    // through the same reference.
                    var value = ActivatorCreateInstance(pair.Key);
                    tResult.SetValue(value, index++);

                    XmlElement nodeElement = element;
                    for (int i = 0; i < nodeElement.Attributes.Count; i++) {
                        XmlAttribute nodeAttributes = nodeElement.Attributes[i];
                        ParseAttributes(value, pair.Key, nodeAttributes);
                    }

                    // Each child element is matched by tag to an XmlArray or XmlElement field and
                    // parsed recursively; a child with no matching field is logged by
                    // GetChildXmlArrayOrElement and left unset.
                    if (!string.IsNullOrEmpty(nodeElement.InnerXml)) {
                        for (int i = 0; i < nodeElement.ChildNodes.Count; i++) {
                            XmlNode nodeChildNode = nodeElement.ChildNodes[i];
                            try {
                                XmlDocument temDocument = new XmlDocument();
                                temDocument.LoadXml(nodeChildNode.OuterXml);
                                FieldInfo info = GetChildXmlArrayOrElement(pair.Key, temDocument.DocumentElement.Name);
                                if (info != null) {
                                    object obj = ParseXml(info.FieldType, temDocument);
                                    info.SetValue(value, obj);
                                }
                            }
                            catch (Exception) {
                                // The failing child's XML is logged, and the bare throw rethrows
                                // the original exception with its stack.
                                Game.Log(nodeChildNode.OuterXml);
                                throw;
                            }
                        }
                    }

                }
            }
            return tResult;
        }

        /// <summary>
        /// Parse XmlAttribute to Entity obj (包括基类）
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="type"></param>
        /// <param name="attributes"></param>
        private void ParseAttributes(object obj, Type type, XmlAttribute attributes) {
            // An attribute with no matching field throws from the lookup, so every attribute
            // present in the XML must be declared on the type.
            bool isKey = false;
            FieldInfo info = GetFieldWithXmlAttributeAttribute(type, attributes.Name, out isKey);
            object parseResult = ParseText(attributes.InnerText, info.FieldType);
            info.SetValue(obj, parseResult);
        }

        /// <summary>
        /// Parse XmlAttribute (包括基类)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="attName"></param>
        /// <param name="isKey"></param>
        /// <returns></returns>
        private FieldInfo GetFieldWithXmlAttributeAttribute(Type type, string attName, out bool isKey) {
            isKey = false;
            // Searches public instance members of the type and of its base type; the first whose
            // XmlAttribute name equals attName exactly, case included, wins.
            List<MemberInfo> listMemberInfo = type.GetMembers(BindingFlags.Instance | BindingFlags.Public).ToList();
            listMemberInfo.AddRange(type.BaseType.GetMembers(BindingFlags.Instance | BindingFlags.Public));
            foreach (MemberInfo member in listMemberInfo) {
                object[] objs = member.GetCustomAttributes(typeof(XmlAttributeAttribute), true);
                if (objs.Length != 0) {
                    // Matching uses only AttributeName, so an [XmlAttribute] without an explicit
                    // name never matches.
                    if (((XmlAttributeAttribute)objs[0]).AttributeName == attName) {
                        return (FieldInfo)member;
                    }
                }
            }
            // No match aborts the whole parse.
            throw new ArgumentNullException("No Such as XmlAttributeAttribute " + attName + "  type: " + type);
        }

        /// <summary>
        /// Parse XmlElement or XmlArray(包括基类)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="attName"></param>
        /// <returns></returns>
        private FieldInfo GetChildXmlArrayOrElement(Type type, string attName) {
            // Same search as above, but a member matches when its XmlArray or XmlElement
            // ElementName equals the child tag, with XmlArray tested first.
            List<MemberInfo> listMemberInfo = type.GetMembers(BindingFlags.Instance | BindingFlags.Public).ToList();
            listMemberInfo.AddRange(type.BaseType.GetMembers(BindingFlags.Instance | BindingFlags.Public));
            foreach (MemberInfo member in listMemberInfo) {
                object[] objsArray = member.GetCustomAttributes(typeof(XmlArrayAttribute), true);
                if (objsArray.Length != 0) {
                    if (((XmlArrayAttribute)objsArray[0]).ElementName == attName) {
                        return (FieldInfo)member;
                    }
                }

                object[] objsElemental = member.GetCustomAttributes(typeof(XmlElementAttribute), true);
                if (objsElemental.Length != 0) {
                    if (((XmlElementAttribute)objsElemental[0]).ElementName == attName) {
                        return (FieldInfo)member;
                    }
                }

            }
            // Returning null lets ParseArray skip the child after logging rather than abort.
            Game.LogError("No such XmlArrayAttribute or XmlElementAttribute:" + attName);
            return null;
        }

        /// <summary>
        /// ParseText Value
        /// </summary>
        /// <param name="innerText"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private object ParseText(string innerText, Type type) {
            // Types are tested in order; each primitive check also accepts its Nullable form, and
            // the array forms split the text on single spaces, so "1 2 3" for int[] gives {1, 2,
            // 3} while a double space yields an empty item that int.Parse rejects.
            if (CheckValueType<byte>(type))
                return ParseByte(innerText);
            else if (type == typeof(byte[]))
                return innerText.Split(' ').Select(s => (byte)ParseByte(s)).ToArray();
            else if (CheckValueType<uint>(type))
                return ParseUnit(innerText);
            else if (type == typeof(uint[]))
                return innerText.Split(' ').Select(s => ParseUnit(s)).ToArray();
            else if (CheckValueType<int>(type))
                return ParseInt(innerText);
            else if (type == typeof(int[]))
                return innerText.Split(' ').Select(s => ParseInt(s)).ToArray();
            else if (CheckValueType<long>(type))
                return ParseLong(innerText);
            else if (type == typeof(long[]))
                return innerText.Split(' ').Select(s => ParseLong(s)).ToArray();
            else if (CheckValueType<float>(type))
                return ParseFloat(innerText);
            else if (type == typeof(float[]))
                return innerText.Split(' ').Select(s => ParseFloat(s)).ToArray();
            else if (type == typeof(string))
                return innerText;
            else if (type == typeof(string[]))
                return innerText.Split(' ');
            else if (CheckValueType<bool>(type))
                return ParseBool(innerText);
            else if (type == typeof(bool[]))
                return innerText.Split(' ').Select(s => (bool)ParseBool(s)).ToArray();
            else if (type.IsEnum)
                return Enum.Parse(type, innerText);
            else if (type.IsArray) {
                // Other array types, such as enum arrays, are split the same way and each item is
                // parsed recursively, e.g. "Red Blue" for a Color[] gives two values; Enum.Parse
                // accepts member names or numeric strings and matches case-sensitively.
                Type elementType = type.GetElementType();
                string[] aStr = innerText.Split(' ');
                Array result = Array.CreateInstance(elementType, aStr.Length);
                for (int i = 0; i < aStr.Length; i++)
                    result.SetValue(ParseText(aStr[i], elementType), i);
                return result;
            }
            else if (type.IsClass)
                throw new NotImplementedException("unknown class: " + type.ToString());
            else throw new ArgumentNullException("Unknown: " + type);
        }

        /// <summary>
        /// Check Text Value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool CheckValueType<T>(Type type) where T : struct {
            // typeof(T?) is Nullable<T>, so a field of type int? is parsed like int.
            return type == typeof(T) || type == typeof(T?);
        }

        private object ParseByte(string innerText) {
            // byte, uint, int and long parsing uses the current culture's number format, unlike
            // ParseFloat.
            return byte.Parse(innerText);
        }

        private object ParseBool(string innerText) {
            // bool.Parse accepts "true" or "false" in any letter case, with surrounding whitespace
            // allowed.
            return bool.Parse(innerText);
        }

        private uint ParseUnit(string innerText) {
            return uint.Parse(innerText);
        }

        private int ParseInt(string innerText) {
            return int.Parse(innerText);
        }

        private long ParseLong(string innerText) {
            return long.Parse(innerText);
        }

        private float ParseFloat(string innerText) {
            // Invariant culture fixes the decimal separator to '.', so "1.5" parses the same under
            // every device locale.
            return float.Parse(innerText, CultureInfo.InvariantCulture);
        }
        #endregion

        /// <summary>
        /// Convert Xml to Obj
        /// (使用泛型 TElement为保护数据类型）
        /// </summary>
        /// <typeparam name="TElement">数据类型</typeparam>
        /// <param name="xml"></param>
        /// <returns></returns>
        public TElement ParseXml<TElement>(string xml) {
            // TElement can be a class or an array; ParseContainer passes TElement[], whose root
            // element holds one child per item, named after its type.
            Type t = typeof(TElement);
            XmlDocument xmlDocument = new XmlDocument();
            // Without a resolver, external DTDs and entities referenced by the XML are not
            // fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(xml);
            return (TElement)ParseXml(t, xmlDocument);
        }
    }
}
