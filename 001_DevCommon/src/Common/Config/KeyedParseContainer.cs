/*
 * Builds a keyed lookup over parsed elements: the base container holds the element array, and
 * every constructor except the dictionary one fills a dictionary by applying the caller's key
 * function to each element in order. Lookups go through Find or the indexer, which throw rather
 * than return null when a key is absent.
 */
using System;
using System.Collections.Generic;

namespace Common.Config
{
    public class ParseContainer<TID, TElement> : ParseContainer<TElement> where TElement : class
    {
        private Dictionary<TID, TElement> m_elementDict;

        public ParseContainer(Dictionary<TID, TElement> elementDict)
        {
            // The given dictionary is stored by reference, so later changes to it show through
            // ElementDict.
            m_elementDict = elementDict;
        }

        public ParseContainer(TElement[] tElements, Func<TElement, TID> key) : base(tElements)
        {
            m_elementDict = new Dictionary<TID, TElement>();
            for (int i = 0; i < TElements.Length; ++i)
            {
                m_elementDict.Add(key(TElements[i]), TElements[i]);
            }
        }

        public ParseContainer(byte[][] buffers, Func<TElement, TID> addKeyAction) : base(buffers)
        {
            m_elementDict = new Dictionary<TID, TElement>();
            ApplyDict(addKeyAction);
        }

        public ParseContainer(string xmlString, Func<TElement, TID> addKeyAction) : base(xmlString)
        {
            m_elementDict = new Dictionary<TID, TElement>();
            ApplyDict(addKeyAction);
        }

        private void ApplyDict(Func<TElement, TID> addKeyAction)
        {
            for (int i = 0; i < TElements.Length; ++i)
            {
                try
                {
                    // Dictionary.Add throws on a duplicate or null key, so two elements that map
                    // to the same key abort construction.
                    m_elementDict.Add(addKeyAction(TElements[i]), TElements[i]);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public TElement Find(TID id)
        {
            TElement ret = null;
            if (m_elementDict.TryGetValue(id, out ret))
                return ret;
            else
                throw new ArgumentNullException("Not Found By key " + id);
        }

        public TElement this[TID id] { get { return Find(id); } }

        public Dictionary<TID, TElement> ElementDict { get { return m_elementDict; } }
    }
}
