/*
 * Describes one activity entry loaded from XML and keyed by ActiveId in DataConfig. It holds a
 * game mode, a count, per-slot rewards and experience, and the currency it costs. Valid requires
 * the arrays to match Count, and when the cost is in tickets, a PerCostCurrency in gold or
 * diamond.
 */
using Common;
using Common.Config;
using DevCommon.Snake.Config.GameEntry;
using System;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.Snake
{
    public class ActiveTemplate : IConfigCheck
    {
        /// <summary>
        /// Null is 0, the enum default, and Valid rejects it whenever RewardCount has entries.
        /// </summary>
        public enum ActiveRewardType
        { 
            Null,
            Gold,
            Diamond,
            Points
        }

        [XmlAttribute("ActiveId")]
        public uint ActiveId;

        [XmlAttribute("GameMode")]
        public GameModeTemplate.GameMode GameMode;

        /// <summary>
        /// Byte-sized, so after Valid it lies between 1 and 255. It sets the required length of
        /// Exps and of a non-empty RewardCount.
        /// </summary>
        [XmlAttribute("Count")]
        public byte Count;

        [XmlAttribute("RewardType")]
        public ActiveRewardType RewardType;

        /// <summary>
        /// Optional: a null or empty array skips every reward check.
        /// </summary>
        [XmlAttribute("RewardCount")]
        public int[] RewardCount;

        [XmlAttribute("Exps")]
        public uint[] Exps;
        
        [XmlElement("CostCurrency")]
        public CurrencyTypeTemplate CostCurrency;

        [XmlElement("PerCostCurrency")]
        public CurrencyTypeTemplate PerCostCurrency;

        public void Valid()
        {
            if (this.Count == 0)
                throw new NotSupportedException("ActiveTemplate.Count must not be More than zero!");
            if (ActiveId == 0)
                throw new NotSupportedException("ActiveTemplate.ActiveId must not be More than zero!");

            if (CostCurrency == null)
                throw new NotSupportedException("ActiveTemplate.CostCurrency must has value");

            // Only ticket costs require PerCostCurrency, and it must be gold or diamond. For other
            // cost types it is not checked.
            if (CostCurrency.CurrencyType == GameEntry.CurrencyType.TicketCurrency)
            {
                if (PerCostCurrency == null)
                    throw new NotSupportedException("ActiveTemplate.PerCostCurrency must has value");
                if (PerCostCurrency.CurrencyType != CurrencyType.DiamondCurrency && PerCostCurrency.CurrencyType != CurrencyType.GoldCurrency)
                    throw new NotSupportedException("PerCostCurrency.CurrencyType != CurrencyType.DiamondCurrency && PerCostCurrency .CurrencyType != CurrencyType.GoldCurrency");
            }

            if (RewardCount != null && RewardCount.Length != 0)
            {
                if (RewardCount.Length != Count)
                    throw new NotSupportedException("ActiveTemplate.RewardCount.Length != Count!");

                for (int i = 0; i < RewardCount.Length; i++)
                { 
                    // Gold and Diamond amounts must not be negative and Points amounts may take
                    // any value. Null or any other type throws ArgumentNullException.
                    switch (RewardType)
                    { 
                        case ActiveRewardType.Gold:
                        case ActiveRewardType.Diamond:
                            if (RewardCount[i] < 0)
                                throw new NotSupportedException("ActiveTemplate.RewardCount[i] must not be More than zero!");
                            break;
                        case ActiveRewardType.Points:
                            break;
                        default:
                            throw new ArgumentNullException("unknown type: " + RewardType);
                    }
                }
            }

            // Exps is required, so with a Count of 3 it needs exactly three entries.
            if (Exps == null || Exps.Length == 0)
                throw new NotSupportedException("activetemplate.Exps == null || Exps.Length == 0!");
            if (Exps.Length != Count)
                throw new NotSupportedException("ActiveTemplate.Exps.Length != Count!");
        }
    }
}
