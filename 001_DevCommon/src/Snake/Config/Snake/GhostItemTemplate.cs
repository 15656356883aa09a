/*
 * Ghost item with no fields beyond the base item. DeepClone copies only Id, Num and Time and
 * leaves Icon and Resource null.
 */
namespace DevCommon.Snake.Config.Snake
{
    /// <summary>
    /// 幽灵
    /// </summary>
    public class GhostItemTemplate : ItemTemplate
    {
        public GhostItemTemplate DeepClone()
        {
            return new GhostItemTemplate()
            {
                Id=this.Id,
                Num=this.Num,
                Time=this.Time
            };
        }
    }
}
