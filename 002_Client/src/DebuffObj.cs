/*
 * Pairs a shown GameObject with a Debuff that tracks which snakes apply it. SetActive adds or
 * removes one user id: adding always shows the object, while removing hides it only once
 * Debuff.IsValue is false. SetDead clears every user and hides it at once.
 */
using DevCommon.Snake.Battle;
using UnityEngine;

internal class DebuffObj
{
    public DebuffObj()
    {

    }

    public void SetDead()
    {
        Debuff.Clear();
        Show.SetActive(false);
    }

    public void SetActive(uint who, bool isShow)
    {
        if (!isShow)
        {
            Debuff.RemoveUser(who);
            if (!Debuff.IsValue)
                Show.SetActive(false);
        }
        else
        {
            Debuff.AddUser(who);
            Show.SetActive(true);
        }
    }

    public GameObject Show { get; set; }
    public Debuff Debuff { get; set; }
}
