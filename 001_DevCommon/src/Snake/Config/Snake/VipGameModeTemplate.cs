/*
 * VIP mode settings layered on GameModeTemplate: refresh and active times for the VIP item, its
 * collision and random ranges, an energy bonus with its interval, and two resources. Valid runs
 * the base mode checks first, then each of its own fields, and throws NotSupportedException at the
 * first failure.
 */
namespace DevCommon.Snake.Config.Snake
{
    public class VipGameModeTemplate : GameModeTemplate
    {
        [System.Xml.Serialization.XmlAttribute("VipItemRefreshTime")]
        public uint VipItemRefreshTime;

        /// <summary>
        /// No relation between VipItemActiveTime and VipItemRefreshTime is checked; each only has
        /// to be nonzero.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("VipItemActiveTime")]
        public uint VipItemActiveTime;

        /// <summary>
        /// ColliderRange is a float, so both zero and negative values fail Valid.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("ColliderRange")]
        public float ColliderRange;

        /// <summary>
        /// The value must lie strictly between 0 and 1: 0.25 passes, while 0 and 1 fail.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("RandomRange")]
        public float RandomRange;

        [System.Xml.Serialization.XmlAttribute("EnergyAddition")]
        public uint EnergyAddition;

        /// <summary>
        /// EnergyAddition and EnergyAdditionInterval are each checked only for nonzero.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("EnergyAdditionInterval")]
        public uint EnergyAdditionInterval;

        [System.Xml.Serialization.XmlAttribute("VipItemResource")]
        public string VipItemResource;

        [System.Xml.Serialization.XmlAttribute("VipItemEffectResource")]
        public string VipItemEffectResource;

        public override void Valid()
        {
            base.Valid();

            if (this.VipItemRefreshTime == 0)
                throw new System.NotSupportedException("GaneModeTemplate.VipItemRefreshTime must not be More than zero!");

            if (this.VipItemActiveTime == 0)
                throw new System.NotSupportedException("GaneModeTemplate.VipItemActiveTime must not be More than zero!");

            if (this.ColliderRange <= 0)
                throw new System.NotSupportedException("GaneModeTemplate.ColliderRange must not be More than zero!");

            if (this.RandomRange <= 0 || this.RandomRange >= 1)
                throw new System.NotSupportedException("GaneModeTemplate.RandomRange must more than equal zero and less than equal one !");

            if (this.EnergyAddition == 0)
                throw new System.NotSupportedException("GaneModeTemplate.EnergyAddition must not be More than zero!");

            if (this.EnergyAdditionInterval == 0)
                throw new System.NotSupportedException("GaneModeTemplate.EnergyAdditionInterval must not be More than zero!");

            if (string.IsNullOrEmpty(this.VipItemResource))
                throw new System.NotSupportedException("GaneModeTemplate.VipItemResource can not be null or empty!");

            if (string.IsNullOrEmpty(this.VipItemEffectResource))
                throw new System.NotSupportedException("GaneModeTemplate.VipItemEffectResource can not be null or empty!");
        }
    }
}
