/*
 * Lists the kinds of currency, with a placeholder value first.
 */
namespace DevCommon.Snake.Config.GameEntry
{
    /// <summary>
    /// 货币类型
    /// </summary>
    public enum CurrencyType
    {
        /// <summary>
        /// Value zero, so an unassigned CurrencyType reads as Null.
        /// </summary>
        Null,
        GoldCurrency,
        DiamondCurrency,
        TicketCurrency,
    }
}
