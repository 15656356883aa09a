/*
 * Base for item buffs carried by one snake, Pawn, that debuff other snakes. The constructor casts
 * the template to T, so a template of another type throws InvalidCastException there. Debuffs are
 * keyed by the buff's runtime type, the template id and the owner's id, which lets Remove strip
 * this buff's debuff from every other snake in one pass.
 */
using DevCommon.Snake.Config.Snake;
using UnityEngine;

internal abstract class Buff<T> where T : ItemTemplate
{
    public Buff(SnakePawn pawn, ItemTemplate template)
    {
        this.Pawn = pawn;
        this.Template = (T)template;
    }

    /// <summary>
    /// 一定时间(取消)buff的时候
    /// </summary>
    public void Remove()
    {
        // The owner is skipped, matching the subclasses, which never debuff it.
        for (int i = 0; i < Pawn.AllSnake.Count; i++)
        {
            var snake = Pawn.AllSnake[i];
            if (snake == Pawn)
                continue;
            snake.RemoveDebuff(this.GetType(), Id, Pawn.Id);
        }
    }

    protected void AddDebuff(SnakePawn pawn)
    {
        pawn.AddDebuff(this.GetType(), Id, DebuffRes, Pawn);
    }

    protected void RemoveDebuff(SnakePawn pawn)
    {
        pawn.RemoveDebuff(this.GetType(), Id, Pawn.Id);
    }

    public abstract void OnUpdate(float delta);
    public abstract string DebuffRes { get; }
    protected SnakePawn Pawn { get; set; }
    protected T Template { get; set; }
    public uint Id { get { return Template.Id; } }
}
