/*
 * Tweens a transform's scale down while it is pressed and back to its resting scale on release,
 * using DOTween's DOScale over duration seconds.
 */
using UnityEngine;
using DG.Tweening;

public class ButtonScale : MonoBehaviour
{
    public Vector3      hover           = new Vector3(1f, 1f, 1.01f);
    public Vector3      pressed         = new Vector3(0.95f, 0.95f, 0.95f);
    public float        duration        = 0.2f;
    
    public Transform    tweenTarget;
    private Vector3     mScale;
    private bool        mStarted;

    void Start()
    {
        if (!mStarted)
        {
            mStarted = true;

            if (tweenTarget == null)
            {
                tweenTarget = transform;
            }
            mScale  = tweenTarget.localScale;
        }
    }

    public void OnPress(bool isPressed)
    {
        if (enabled)
        {
            // OnPress can arrive before Unity calls Start, and mStarted makes sure the resting
            // scale is captured only once.
            if (!mStarted)
            {
                Start();
            }
            // The pressed target is the component-wise product of the resting scale and pressed,
            // e.g. (2,2,1) becomes (1.9,1.9,0.95).
            tweenTarget.DOScale(isPressed ? Vector3.Scale(mScale, pressed) : mScale, duration);
        }
    }
}
