/*
 * Holds an array of config elements that comes from a ready array, from XML parsed into an element
 * array, or from one protocol buffer per element, and each of those three constructors passes the
 * array to SetElements. The parameterless constructor leaves the array null, so TElements returns
 * null and First and GetRandom throw.
 */
using Xml.Parse;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using System.Linq.Expressions;
using DevCommon.Common.Lib;

namespace Common.Config
{
    /// <summary>
    /// 容器： 主要用于包含以集合和线性方式的数据结构
    /// </summary>
    /// <typeparam name="TElement"></typeparam>
    public class ParseContainer<TElement> where TElement : class
    {
        public ParseContainer() { }
        public ParseContainer(TElement[] tElements) {
            SetElements(tElements);
        }
        public ParseContainer(string xmlString)
        {
            SetElements(ParseXmlUtility.Intance.ParseXml<TElement[]>(xmlString));
        }
        public ParseContainer(byte[][] buffers)
        {
            SetElements(buffers.Select(s=>ProtocolBufferSerializer.ProtocolMessageSeriablizer.Deserialize<TElement>(s)).ToArray());
        }

        private void SetElements(TElement[] tElements) {
            m_tElements = tElements;
            // Only element 0 is tested for IConfigCheck; when it passes, every element is cast and
            // its Valid is called, and an empty array skips checking entirely.
            if (m_tElements.Length != 0) {
                if (m_tElements[0] is IConfigCheck) {
                    for (int i = 0; i < m_tElements.Length; i++) {
                        ((IConfigCheck)m_tElements[i]).Valid();
                    }
                }
            }
        }

        private TElement[] m_tElements;
        public TElement[] TElements { get { return m_tElements; } }

        /// <summary>
        /// Random Element
        /// </summary>
        /// <returns></returns>
        public TElement GetRandom() {
            return TElements[FMathf.Range(0, TElements.Length)];
        }

        /// <summary>
        /// 返回第一个元素
        /// </summary>
        public TElement First { get { return m_tElements[0]; } }
    }
}
