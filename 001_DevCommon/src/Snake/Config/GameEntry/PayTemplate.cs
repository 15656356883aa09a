/*
 * One recharge offer read from XML: an id, the price, an app store product id, a display name, the
 * diamonds granted and a resource. Valid requires every field, rejecting 0 for the unsigned
 * numbers and null or empty for the strings. It throws ArgumentNullException at the first failure,
 * in declaration order.
 */
using Common.Config;
using System;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.GameEntry
{
    /// <summary>
    /// 充值表
    /// </summary>
    public class PayTemplate : IConfigCheck
    {
        /// <summary>
        /// Valid rejects PayId 0, so ids start at 1.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("PayId")]
        public uint PayId;

        /// <summary>
        /// 充值的金额
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("PayMoney")]
        public uint PayMoney;

        /// <summary>
        /// This must be non-empty; Valid sets no other format rule for it.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("AppStoreProductId")]
        public string AppStoreProductId;      

        /// <summary>
        /// 充值的名字
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("PayName")]
        public string PayName;

        /// <summary>
        /// 充值的钻石
        /// </summary>
         [System.Xml.Serialization.XmlAttribute("PayDiamond")]
        public uint PayDiamond;

        [System.Xml.Serialization.XmlAttribute("Resource")]
        public string Resource;

        public void Valid()
        {
            if ( PayId == 0)
                throw new ArgumentNullException("PayTemplate.PayId == 0");
            if(PayMoney==0)
                throw new ArgumentNullException("PayTemplate.PayMoney == 0");
            if(string.IsNullOrEmpty(AppStoreProductId))
                throw new ArgumentNullException("PayTemplate.AppStoreProductId IsNullOrEmpty");
            if(string.IsNullOrEmpty(PayName))
                throw new ArgumentNullException("PayTemplate.PayName IsNullOrEmpty");
            // PayDiamond and PayMoney are each checked only for nonzero; no ratio between them is
            // enforced.
            if(PayDiamond==0)
                throw new ArgumentNullException("PayTemplate.PayDiamond == 0");
            if(string.IsNullOrEmpty(Resource))
                throw new ArgumentNullException("PayTemplate.Resource IsNullOrEmpty");

        }
    }
}
