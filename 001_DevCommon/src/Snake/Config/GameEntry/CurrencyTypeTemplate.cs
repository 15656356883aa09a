/*
 * Pairs an amount with a CurrencyType; Valid checks the amount first and throws
 * NotSupportedException when it is 0 or when the type is Null.
 */
using Common.Config;
using System;
using System.Xml.Serialization;

namespace DevCommon.Snake.Config.GameEntry
{
    public class CurrencyTypeTemplate:IConfigCheck
    {
        [System.Xml.Serialization.XmlAttribute("Amount")]
        public uint Amount;

        [System.Xml.Serialization.XmlAttribute("CurrencyType")]
       public  CurrencyType CurrencyType;
        public void Valid()
        {
            if(Amount==0)
                throw new System.NotSupportedException("CurrencyTypeTemplate.Amount > 0");
            if (CurrencyType==CurrencyType.Null)
                throw new NotSupportedException("CurrencyType== CurrencyType.Null");
        }
    }
}
