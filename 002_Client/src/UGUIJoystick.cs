/// <summary>
/// Acts as a virtual stick. It follows a mouse press or a touch that starts inside a square around
/// the frame, moves the frame to the pointer no further than maxDis, and exposes the unit direction
/// through Dir. Update reads touches on Android and iPhone and the mouse elsewhere. Whether
/// m_fingerId is set (-1 for the mouse) decides if the frame follows the pointer or snaps back to
/// the centre with a zero direction.
/// </summary>
public class UGUIJoystick : UnityEngine.MonoBehaviour
{
    public int maxDis = 7;

    public float speed = 5f;

    public UnityEngine.RectTransform m_frame;

    public float m_radius;

    private UnityEngine.Vector2 m_dir;

    /// <summary>
    /// Null when nothing is being tracked.
    /// </summary>
    private int? m_fingerId;

    private float m_responseOffset = 2f;

    /// <summary>
    /// Packed as (minX, maxX, minY, maxY).
    /// </summary>
    private UnityEngine.Vector4 m_responseArea;

    public UnityEngine.Vector2 Dir
    {
        get
        {
            return this.m_dir;
        }
    }


    private void Start()
    {
        // For example, a width of 100 gives radius 50 and a half size of 100, so a frame at (0,0)
        // gets an area from -100 to 100 on both axes.
        this.m_radius = this.m_frame.rect.width / 2f;
        UnityEngine.Vector3 localPosition = this.m_frame.localPosition;
        float responseHalfSize = this.m_radius * this.m_responseOffset;
        this.m_responseArea = new UnityEngine.Vector4(localPosition.x - responseHalfSize, localPosition.x + responseHalfSize, localPosition.y - responseHalfSize, localPosition.y + responseHalfSize);
    }

    private void Update()
    {
        UnityEngine.Vector3 screenPoint = UnityEngine.Vector3.zero;
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            screenPoint = this.TouchControl(screenPoint);
        }
        else
        {
            screenPoint = this.MouseControl(UnityEngine.Input.mousePosition);
        }
        if (this.m_fingerId.HasValue)
        {
            this.FrameApply(screenPoint);
        }
        else
        {
            this.StopTouch();
        }
    }

    public void StopTouch()
    {
        this.m_frame.localPosition = UnityEngine.Vector2.zero;
        this.m_dir = UnityEngine.Vector2.zero;
    }

    public void FrameApply(UnityEngine.Vector3 screenPoint)
    {
        UnityEngine.Vector3 position;
        if (UnityEngine.RectTransformUtility.ScreenPointToWorldPointInRectangle(this.m_frame, screenPoint, Client.Main.Instance.UIRoot.UICamera, out position))
        {
            this.m_frame.position = position;
            // Direction comes from the frame's local offset from the centre, which is then capped.
            // With maxDis 7 and offset (30,40), Dir becomes (0.6,0.8) and the frame moves to
            // (4.2,5.6).
            UnityEngine.Vector3 normalized = this.m_frame.localPosition.normalized;
            this.m_dir = new UnityEngine.Vector2(normalized.x, normalized.y);
            if (UnityEngine.Vector3.Distance(this.m_frame.localPosition, UnityEngine.Vector3.zero) >= (float)this.maxDis)
            {
                this.m_frame.localPosition = normalized * (float)this.maxDis;
            }
        }
    }

    private UnityEngine.Vector2 MouseControl(UnityEngine.Vector2 pos)
    {
        if (UnityEngine.Input.GetMouseButtonDown(0) && this.IsInRect(pos))
        {
            this.m_fingerId = -1;
        }
        // A release clears tracking even in the same frame as a press.
        if (UnityEngine.Input.GetMouseButtonUp(0))
        {
            this.m_fingerId = null;
        }
        return pos;
    }

    private UnityEngine.Vector2 TouchControl(UnityEngine.Vector2 pos)
    {
        UnityEngine.Touch? candidate = null;
        UnityEngine.Touch[] touches = UnityEngine.Input.touches;
        // A tracked finger that is still present keeps control. Otherwise the last touch inside
        // the area is adopted. With none, tracking is cleared and the incoming zero point is
        // returned.
        for (int i = 0; i < touches.Length; i++)
        {
            UnityEngine.Touch current = touches[i];
            if (current.fingerId == this.m_fingerId)
            {
                return current.position;
            }
            if (this.IsInRect(current.position))
            {
                candidate = current;
            }
        }
        if (candidate.HasValue)
        {
            pos = candidate.Value.position;
            this.m_fingerId = candidate.Value.fingerId;
        }
        else
        {
            this.m_fingerId = null;
        }
        return pos;
    }

    private bool IsInRect(UnityEngine.Vector2 pos)
    {
        UnityEngine.Vector2 localPoint;
        if (UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(this.m_frame, pos, Client.Main.Instance.UIRoot.UICamera, out localPoint))
        {
            if (localPoint.x < this.m_responseArea.x || localPoint.x > this.m_responseArea.y)
            {
                return false;
            }
            if (localPoint.y < this.m_responseArea.z || localPoint.y > this.m_responseArea.w)
            {
                return false;
            }
        }
        return true;
    }
}
