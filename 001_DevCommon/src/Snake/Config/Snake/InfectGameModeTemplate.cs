/*
 * Infection mode settings layered on GameModeTemplate: timings for the first infected and first
 * antidote refreshes, antidote flight and collision values, and two resource strings. Valid runs
 * the base mode checks first, then its own, and throws NotSupportedException at the first failure.
 * The antidote timing check relies on FirstInfectedRefreshTime having been checked just before it.
 */
namespace DevCommon.Snake.Config.Snake
{
    public class InfectGameModeTemplate : GameModeTemplate
    {
        [System.Xml.Serialization.XmlAttribute("FirstInfectedRefreshTime")]
        public uint FirstInfectedRefreshTime;

        [System.Xml.Serialization.XmlAttribute("FirstAntidoteRefreshTime")]
        public uint FirstAntidoteRefreshTime;

        [System.Xml.Serialization.XmlAttribute("EachAntidoteRefreshTime")]
        public uint EachAntidoteRefreshTime;

        [System.Xml.Serialization.XmlAttribute("AntidoteFlyRandomInterval")]
        public uint AntidoteFlyRandomInterval;

        [System.Xml.Serialization.XmlAttribute("ColliderRange")]
        public float ColliderRange;

        /// <summary>
        /// Valid does not check FlySpeed, so 0 or negative values pass.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("FlySpeed")]
        public float FlySpeed;      

        [System.Xml.Serialization.XmlAttribute("RandomRange")]
        public float RandomRange;

        [System.Xml.Serialization.XmlAttribute("AntidoteResources")]
        public string AntidoteResources;

        [System.Xml.Serialization.XmlAttribute("AntidoteEffectResources")]
        public string AntidoteEffectResources;

        public override void Valid()
        {
            base.Valid();

            if (this.FirstInfectedRefreshTime == 0)
                throw new System.NotSupportedException("GaneModeTemplate.FirstInfectedRefreshTime must not be More than zero!");

            // The first antidote may come at most one unit before the first infection: with
            // FirstInfectedRefreshTime 10, a value of 9 passes and 8 fails. The earlier nonzero
            // check keeps this unsigned subtraction from wrapping below 0.
            if (this.FirstAntidoteRefreshTime == 0 || this.FirstAntidoteRefreshTime < this.FirstInfectedRefreshTime - 1)
                throw new System.NotSupportedException("GaneModeTemplate.FirstAntidoteRefreshTime must not be More than zero or < FirstInfectedRefreshTime!");

            if (this.EachAntidoteRefreshTime == 0)
                throw new System.NotSupportedException("GaneModeTemplate.EachAntidoteRefreshTime must not be More than zero!");

            if (this.AntidoteFlyRandomInterval == 0)
                throw new System.NotSupportedException("GaneModeTemplate.AntidoteFlyRandomInterval must not be More than zero!");

            // The value must lie strictly between 0 and 1: 0.5 passes, while 0 and 1 both fail.
            if (this.RandomRange <= 0 || this.RandomRange >= 1)
                throw new System.NotSupportedException("GaneModeTemplate.RandomRange must more than equal zero and less than equal one !");

            if (this.ColliderRange <= 0)
                throw new System.NotSupportedException("GaneModeTemplate.ColliderRange must not be More than zero!");

            if (string.IsNullOrEmpty(this.AntidoteResources))
                throw new System.NotSupportedException("GaneModeTemplate.AntidoteResources can not be null or empty!");

            if (string.IsNullOrEmpty(this.AntidoteEffectResources))
                throw new System.NotSupportedException("GaneModeTemplate.AntidoteEffectResources can not be null or empty!");
        }
    }
}
