/*
 * Mirrors a Toggle's state onto four configurable object sets. Switching on shows Activate, hides
 * Deactivate, fades FadeActivate in and fades FadeDeactivate out; switching off does the reverse.
 * Awake subscribes to the toggle and records its state, so repeated events carrying an unchanged
 * value are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Toggle))]
public class ToggleObjects : MonoBehaviour {
    public CanvasGroup[] FadeActivate;      //true为渐显的物体集
    public CanvasGroup[] FadeDeactivate;    //true为渐隐的物体集
    public GameObject[] Activate;           //true为显示的物体集
    public GameObject[] Deactivate;         //true为隐藏的物体集
    public float FadeTime = 0.2f;

    private Toggle m_toggle;
    private bool prevValue;

    private void Awake() {
        m_toggle = GetComponent<Toggle>();
        if(!m_toggle) {
            throw new System.ArgumentException("m_toggle is NULL");
        }
        m_toggle.onValueChanged.AddListener(ToggleValueChange);
        prevValue = m_toggle.isOn;
    }

    private void ToggleValueChange(bool isOn) {
        if(prevValue == isOn) {
            return;
        }
        prevValue = isOn;
        for(int i = 0; i < Activate.Length; ++i) {
            Activate[i].SetActive(isOn);
        }
        for(int j = 0; j < Deactivate.Length; ++j) {
            Deactivate[j].SetActive(!isOn);
        }
        for(int k = 0; k < FadeActivate.Length; ++k) {
            FadeOperation(FadeActivate[k], isOn);
        }
        for(int l = 0; l < FadeDeactivate.Length; ++l) {
            FadeOperation(FadeDeactivate[l], !isOn);
        }
    }

    void FadeOperation(CanvasGroup cg, bool isFadeIn) {
        // Any running tween on the group is killed first, so a rapid toggle restarts from a fixed
        // alpha instead of competing with the old fade.
        cg.DOKill();
        if(isFadeIn) {
            cg.gameObject.SetActive(true);
            cg.alpha = 0;
            cg.DOFade(1f, FadeTime).OnComplete(delegate() { cg.alpha = 1; });
        } else {
            cg.alpha = 1;
            // The object is deactivated only when the fade-out completes; a later fade-in kills
            // this tween first, so that deactivation no longer fires.
            cg.DOFade(0f, FadeTime).OnComplete(delegate() { cg.gameObject.SetActive(false); });
        }
    }

    void OnDestroy() {
        m_toggle.onValueChanged.RemoveListener(ToggleValueChange);
    }
}
