/*
 * Tracks the charges of one item. The count starts at the template's Num, and each StartUse spends
 * one charge and tells the handler how many remain.
 */
using DevCommon.Snake.Config.Snake;

namespace DevCommon.Snake.Battle
{
    public class SnakeUseItem
    {
        public SnakeUseItem( IUseItemHandler useItemHandler, ItemTemplate template)
        {
            m_useItemHandler = useItemHandler;
            m_useCount = template.Num;
            m_template = template;
        }

        public uint Id
        {
            get
            {
                return m_template.Id;
            } 
        }

        public uint UseCount
        {
            get
            {
                return m_useCount;
            }
        }

        public void StartUse()
        {
            // With zero charges the call does nothing, which also keeps the uint count from
            // wrapping. With Num 3, the first use reports 2 left.
            if (m_useCount == 0)
                return;
            m_useCount -= 1;
            m_useItemHandler.OnUseItem(m_template, m_useCount);
        }

        private IUseItemHandler m_useItemHandler ;
        private uint m_useCount;
        private ItemTemplate m_template;

        public interface IUseItemHandler
        {
            void OnUseItem( ItemTemplate template, uint leftCount);
        }
    }
}
