/*
 * On every update, gives this buff's debuff to each living other snake whose head is within Range
 * of the owner's head and removes it from those outside. The debuff therefore follows distance
 * frame by frame, shown with the template's DebuffResource.
 */
using DevCommon.Snake.Config.Snake;
using UnityEngine;

internal class ReverseDirectorBuff : Buff<ReverseDirectorItemTemplate>
{
    public ReverseDirectorBuff(SnakePawn pawn, ItemTemplate template) : base(pawn, template)
    {
    }

    public override void OnUpdate(float deltaTime)
    {
        for (int i = 0; i < Pawn.AllSnake.Count; i++)
        {
            var snake = Pawn.AllSnake[i];
            // Dead snakes are skipped entirely, so any debuff they already carry is left as is.
            if (snake == Pawn || snake.IsDead)
                continue;

            if ((snake.SnakeHead.transform.position - Pawn.SnakeHead.position).sqrMagnitude <= Template.Range * Template.Range)
            {
                AddDebuff(snake);
            }
            else
            {
                RemoveDebuff(snake);
            }
        }
    }

    public override string DebuffRes { get { return Template.DebuffResource; } }
}
