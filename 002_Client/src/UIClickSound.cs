/*
 * Plays a UI click sound through the shared audio manager on each pointer click; an empty clip
 * name is replaced on the first click by the configured default and kept from then on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIClickSound : MonoBehaviour, IPointerClickHandler {
    [SerializeField]
    string m_audioClipName = string.Empty;

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData) {
        if(string.IsNullOrEmpty(m_audioClipName)) {
            m_audioClipName = Client.Main.Instance.AudioConfig.UIClickAudioName;
        }
        Client.Main.Instance.AudioManager.PlayAudio(m_audioClipName, AudioManager.AudioGroupType.Ui, false, false, "MainAudioMixer");
    }

    #endregion
}
