/*
 * Loads and instantiates the battle end panel prefab, initializes the panel and its serialized
 * rank item, and exposes the rank and settlement items so callers can fill them after creation.
 */
using UnityEngine;
using Snake;

internal class BattleEndPanel : Client.GameUIPanel
{
    [SerializeField] BattleRankItem m_battleEndRankItem;
    [SerializeField] BattleSettlementItem m_battleSettlementItem;

    public BattleRankItem BattleRankItem
    {
        get { return m_battleEndRankItem; }
    }

    public BattleSettlementItem BattleSettlementItem
    {
        get { return m_battleSettlementItem; }
    }

    public static BattleEndPanel Creat(AssetParameter assetParameter)
    {
        GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/BattlePanel/BattleEndPanel", assetParameter);
        BattleEndPanel battleEndPanel = UnityEngine.Object.Instantiate(prefab.GetComponent<BattleEndPanel>());
        battleEndPanel.InitializePanel(null);
        // Only the rank item is initialized here; the settlement item is returned as the prefab
        // left it.
        battleEndPanel.m_battleEndRankItem.Initialize();
        return battleEndPanel;
    }

    public interface IHandler
    {
    }
}
