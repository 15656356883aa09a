/*
 * A single ranking row in the battle HUD. Reset stores a Content and copies its name, energy, rank
 * and own-snake marker into the row's texts. SetColorAndTopImage then styles the row by the stored
 * rank. The top three get a medal sprite and a fixed colour; lower ranks fade with rank.
 * ResetEnergy and ResetRank update both the text and, when present, the stored Content, so they
 * also work on a row that was never given one.
 */
using UnityEngine;
using UnityEngine.UI;

internal class BattlePanelRankingItem : Client.UIItem
{
    public class Content
    {
        public int Rank
        {
            get;
            set;
        }

        public string SnakeName
        {
            get;
            set;
        }

        public uint Energy
        {
            get;
            set;
        }

        public bool IsClientSnake
        {
            get;
            set;
        }
    }

    private Content m_content;

    [SerializeField]
    private LetterSpacingText m_snakeRank;

    [SerializeField]
    private LetterSpacingText m_snakeName;

    [SerializeField]
    private LetterSpacingText m_snakeEnergy;

    [SerializeField]
    private Image m_topImage;

    [SerializeField]
    private GameObject m_isClientSnakeImage;

    /// <summary>
    /// The Content is kept by reference, so later ResetEnergy or ResetRank calls change the
    /// caller's object too.
    /// </summary>
    public void Reset(Content content)
    {
        m_content = content;
        m_snakeName.text = m_content.SnakeName;
        m_snakeEnergy.text = m_content.Energy.ToString();
        m_snakeRank.text = m_content.Rank.ToString();
        m_isClientSnakeImage.SetActive(m_content.IsClientSnake);
    }

    /// <summary>
    /// Needs a Content from Reset first. Every text in the row takes the same colour.
    /// </summary>
    public void SetColorAndTopImage(AssetParameter assetParameter)
    {
        LetterSpacingText[] rowTexts = base.transform.GetComponentsInChildren<LetterSpacingText>();
        for (int i = 0; i < rowTexts.Length; i++)
        {
            if (m_content.Rank == 1)
            {
                m_topImage.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/Battle/battle1st", assetParameter);
                rowTexts[i].color = Color.yellow;
            }
            else if (m_content.Rank == 2)
            {
                m_topImage.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/Battle/battle2nd", assetParameter);
                rowTexts[i].color = Color.magenta;
            }
            else if (m_content.Rank == 3)
            {
                m_topImage.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/Battle/battle3rd", assetParameter);
                rowTexts[i].color = Color.green;
            }
            else
            {
                // Alpha is (12 - rank) / 10. For example, rank 4 gives 0.8 and rank 11 gives 0.1.
                rowTexts[i].color = new Color(1f, 1f, 1f, (float)(12 - m_content.Rank) / 10f);
            }
        }
        // The medal image is shown only for ranks 1 to 3.
        m_topImage.gameObject.SetActive(m_content.Rank < 4);
    }

    public void ResetEnergy(uint Energy)
    {
        if (m_content != null)
        {
            m_content.Energy = Energy;
        }
        m_snakeEnergy.text = Energy.ToString();
    }

    public void ResetRank(int rank)
    {
        if (m_content != null)
        {
            m_content.Rank = rank;
        }
        m_snakeRank.text = rank.ToString();
        m_topImage.gameObject.SetActive(rank < 4);
    }
}
