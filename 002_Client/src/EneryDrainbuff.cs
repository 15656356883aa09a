/*
 * Every Interval milliseconds, debuffs each living snake other than the owner whose head lies
 * within Range of the owner's head. It only adds debuffs; removing them is left to Buff.Remove.
 */
using DevCommon.Snake.Config.Snake;

internal class EneryDrainbuff : Buff<EnergyDrainItemTemplate>
{
    private float m_passTime;
    private float m_fixedInterval;

    public EneryDrainbuff(SnakePawn pawn, ItemTemplate template) : base(pawn, template)
    {
        // Interval is in milliseconds, so 500 becomes 0.5 seconds. Starting m_passTime at the full
        // interval makes the first OnUpdate fire at once.
        m_fixedInterval = Template.Interval * 0.001f;
        m_passTime = m_fixedInterval;
    }

    public override void OnUpdate(float delta)
    {
        // At most one tick happens per call, and any excess time carries over in m_passTime.
        if (m_passTime >= m_fixedInterval)
        {
            m_passTime -= m_fixedInterval;
            for (int i = 0; i < Pawn.AllSnake.Count; i++)
            {
                var snake = Pawn.AllSnake[i];
                if (snake == Pawn || snake.IsDead)
                    continue;
                // Comparing squared distances avoids a square root, so Range 3 is compared against
                // 9.
                if ((snake.SnakeHead.transform.position - Pawn.SnakeHead.position).sqrMagnitude <= Template.Range * Template.Range)
                {
                    AddDebuff(snake);
                }
            }
        }
        m_passTime += delta;
    }

    public override string DebuffRes { get { return string.Empty; } }
}
