/*
 * Shows a countdown panel built with a ShowTime of 3000 and, once the panel reports it has
 * finished, switches the client to the OutNet address type, initializes the user peer and ends.
 * Update returns this until then and null afterwards, and release destroys the panel's game
 * object.
 */
namespace Client
{
    internal class IndulgeProcess : GameProcess, IndulgePanel.IHandler
    {
        private const uint ShowTime = 3000u;

        private IndulgePanel m_indulgePanel;

        private bool m_isEnd;

        public IndulgeProcess(System.Action<GameProcess> onPop) : base(onPop)
        {
            this.m_indulgePanel = IndulgePanel.Creat(ShowTime, this);
        }

        public override GameProcess Update()
        {
            if (this.m_isEnd)
            {
                return null;
            }
            return this;
        }

        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();
            if (this.m_indulgePanel != null)
            {
                UnityEngine.Object.Destroy(this.m_indulgePanel.gameObject);
            }
        }

        void IndulgePanel.IHandler.OnOver()
        {
            Main.Instance.Ip = Main.IpType.OutNet;
            Main.Instance.InitUserPeer();
            this.m_isEnd = true;
        }
    }
}
