/*
 * Builds a list of buttons under m_buttons: one for each snake skin template in the config, then
 * fifty more named "efa_001" to "efa_050". Each button's click passes its name to the handler
 * given to Initialzie, and the SnakeSkinIsOpen flag drives whether the whole object is active.
 */
using Common.Config;

public class ChangeSnakeSkinItem : UnityEngine.MonoBehaviour
{
    public interface IHandler
    {
        void OnSkinButtonClick(string id);
    }

    #region properties

    bool m_snakeSkinIsOpen;
    [UnityEngine.SerializeField]
    UnityEngine.Transform m_buttons;

    ChangeSnakeSkinItem.IHandler m_handler;

    #endregion

    #region mothod

    public void Initialzie(ChangeSnakeSkinItem.IHandler handler)
    {
        m_handler = handler;
        var count = DevCommon.Snake.Config.DataConfig.Instance.SnakeSkinTemplates.TElements.Length;

        TransformHelper.AddChild(m_buttons, count);

        for (var i = 0; i < count; i++)
        {
            var id = DevCommon.Snake.Config.DataConfig.Instance.SnakeSkinTemplates.TElements[i].Id;
            m_buttons.GetChild(i).name = id;
            // The lambda captures id, which is declared inside the loop, so each button keeps its
            // own value instead of the last one.
            m_buttons.GetChild(i).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(()=> {
                OnSkinButtonClick(id);
            });
            m_buttons.GetChild(i).GetComponentInChildren<UnityEngine.UI.Text>().text = id;
        }

        //50个表情
        TransformHelper.AddChild(m_buttons, count + 50);
        for (var i = count; i < count + 50; i++)
        {
            // Index i from count to count+49 maps to 1..50 with three-digit padding, e.g. i ==
            // count gives "efa_001".
            var name = "efa_" + (i - count + 1).ToString("000");
            m_buttons.GetChild(i).name = name;
            m_buttons.GetChild(i).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
                OnSkinButtonClick(name);
            });
            m_buttons.GetChild(i).GetComponentInChildren<UnityEngine.UI.Text>().text = name;
        }

        // m_snakeSkinIsOpen is false unless the property was set before Initialzie, so the object
        // normally ends up hidden here.
        gameObject.SetActive(m_snakeSkinIsOpen);
    }

    void OnSkinButtonClick(string id)
    {
        m_handler.OnSkinButtonClick(id);
    }

    public bool SnakeSkinIsOpen
    {
        get { return m_snakeSkinIsOpen; }
        set { m_snakeSkinIsOpen = value; gameObject.SetActive(m_snakeSkinIsOpen); }
    }

    #endregion
}
