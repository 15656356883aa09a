/*
 * Plays named audio clips through groups of an AudioMixer loaded from Resources, and drives the
 * mixer's exposed volume parameters. Create attaches the component, restores the on/off flag and
 * total volume from PlayerPrefs, and applies them. PlayAudio loads and caches the mixer and clip
 * by name, then takes a pooled AudioSource for the group from GetAudioSource. The volume
 * properties store their value and push it to the mixer through the two ChangeVolume overloads,
 * which share one linear-to-decibel mapping. Clear drops all sources and cached clips but keeps
 * loaded mixers.
 */
using System;
using System.IO;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using System.Linq;

public class AudioManager : MonoBehaviour
{
    private const string DefaultAudioMixerPath = "AudioMixer";
    private const string DefaultAudioPath = "Audio/";
	private const string DefaultMainAudioMixerPath = "MainAudioMixer";
	/// <summary>
	/// Cap on AudioSources per group. Once a group holds this many and all are busy, GetAudioSource
	/// hands back the group's first one, which cuts off whatever it was playing.
	/// </summary>
	private const int AudioSourceMaxNum = 3;
    private const bool DefaultAudioSourceRepeat = false;

    public enum AudioGroupType
    {
        None,
        Scene,
        Ui,
        Battle,
    }

	private Dictionary<string, AudioMixer> m_audioMixers= new Dictionary<string, AudioMixer>();
	private List<AudioSource> m_audioSources = new List<AudioSource>();
    private Dictionary<string, AudioClip> m_audioClips = new Dictionary<string, AudioClip>();
    
    /// <summary>
    /// Top of the attenuation range: a volume v becomes v * this - 80 dB. At 80, the value 1 gives
    /// 0 dB and 0 gives -80 dB. VolumeIncrease raises it to 100, which lets 1 reach +20 dB.
    /// </summary>
    private float m_audioSourceMaxVolume=80;
    private bool m_volumeIncrease;

    private float m_totalVolume = 1;
    private bool m_audioOpen=true;
    /// <summary>
    /// The per-group volumes are neither saved to PlayerPrefs nor applied by Create, so the mixer
    /// only sees them once a setter runs.
    /// </summary>
    private float m_sceneVolume=0.8f;
    private float m_uiVolume=0.8f;
    private float m_battleVolume=0.8f;

    public static AudioManager Create(GameObject gameObject)
	{
        AudioManager audioManager = gameObject.GetComponent<AudioManager>();
        if (audioManager == null)
        {
            audioManager = gameObject.AddComponent<AudioManager>();
        }
        // A listener is added only when none exists anywhere in the scene.
        if (FindObjectOfType(typeof(AudioListener)) == null)
        {
            gameObject.AddComponent<AudioListener>();
        }
        
        // The flag is stored as a string, so it goes through ToString and bool.Parse. The current
        // field values serve as defaults when nothing is saved yet.
        audioManager.m_audioOpen =bool.Parse( PlayerPrefs.GetString("AudioOpen", audioManager.m_audioOpen.ToString()));
        audioManager.m_totalVolume = PlayerPrefs.GetFloat("TotalVolume", audioManager.m_totalVolume);

		// ChangeVolume writes both values back to PlayerPrefs and sets the None group, so the
		// restored state applies before any clip plays.
		audioManager.ChangeVolume(audioManager.AudioOpen, audioManager.TotalVolume, DefaultMainAudioMixerPath);
        return audioManager;
    }

    public void PlayAudio(string audioName, AudioGroupType audioType, bool loop = false,bool repeat=false, string audioMixerPath = DefaultMainAudioMixerPath)
    {
        if (!m_audioMixers.ContainsKey(audioMixerPath))
        {
            m_audioMixers.Add(audioMixerPath, LoadAudioMixer(audioMixerPath));
        }

        if (!m_audioClips.ContainsKey(audioName))
        {
            m_audioClips.Add(audioName, LoadAudioClip(audioName));
        }

        AudioClip audioClip = m_audioClips[audioName];
        AudioSource audioSource = GetAudioSource(audioName, audioType, repeat);
        // The clip is routed to the mixer group under Master whose name equals the enum value.
        // This ties it to that group's attenuation parameter.
        audioSource.outputAudioMixerGroup = m_audioMixers[audioMixerPath].FindMatchingGroups("Master").FirstOrDefault(g => g.name == audioType.ToString());
        audioSource.clip = audioClip;
        audioSource.playOnAwake = false;
        audioSource.loop = loop;
        audioSource.Play();
	}

	private AudioSource GetAudioSource(string audioName, AudioGroupType audioType, bool repeat)
	{
		AudioSource audioSource;
		if (!repeat)
		{
			// Without repeat, a source in this group that already holds this clip is reused even
			// if it is playing, so a second call restarts the sound instead of layering a copy.
			audioSource = m_audioSources.FirstOrDefault(a => a.outputAudioMixerGroup.name == audioType.ToString() && a.clip.name.ToString() == audioName);
			if (audioSource != null)
            {
                return audioSource;
            }
		}

        var audioSources = m_audioSources.Where(a => a.outputAudioMixerGroup.name == audioType.ToString());
        audioSource = audioSources.FirstOrDefault(a => !a.isPlaying);
        if (audioSource != null)
        {
            return audioSource;
        }

        // Example: with three Battle sources all busy, a fourth Battle request takes the first of
        // them instead of growing the pool.
        if (audioSources.Count() >= AudioSourceMaxNum)
        {
            return audioSources.FirstOrDefault();
        }

        audioSource = gameObject.AddComponent<AudioSource>();
        m_audioSources.Add(audioSource);

        return audioSource;
	}

    public void StopAllAudio()
    {
        for (int i = 0; i < m_audioSources.Count; i++)
        {
            m_audioSources[i].Stop();
        }
    }
    
    private void ChangeVolume(AudioGroupType audioType, float value, string audioMixerPath = DefaultMainAudioMixerPath)
	{
		if (!m_audioMixers.ContainsKey(audioMixerPath))
		{
			m_audioMixers.Add(audioMixerPath, LoadAudioMixer(audioMixerPath));
		}

        AudioMixerGroup mixerGroup = m_audioMixers[audioMixerPath].FindMatchingGroups("Master").FirstOrDefault(g => g.name == audioType.ToString());
        // The parameter name is the group name plus AttenuationVolume, e.g.
        // SceneAttenuationVolume. A Scene volume of 0.5 at the default cap gives 0.5 * 80 - 80 =
        // -40 dB.
        mixerGroup.audioMixer.SetFloat(audioType.ToString() + "AttenuationVolume", value * m_audioSourceMaxVolume - 80);
	}
    
    private void ChangeVolume(bool audioOpen, float value, string audioMixerPath = DefaultMainAudioMixerPath)
    {
        if (!m_audioMixers.ContainsKey(audioMixerPath))
        {
            m_audioMixers.Add(audioMixerPath, LoadAudioMixer(audioMixerPath));
        }

        // The value is saved before a closed state zeroes it, so muting keeps the chosen total
        // volume for when audio is reopened.
        PlayerPrefs.SetFloat("TotalVolume", value);
        PlayerPrefs.SetString("AudioOpen", audioOpen.ToString());

        if (!audioOpen)
        {
            value = 0;
        }
        AudioMixerGroup mixerGroup = m_audioMixers[audioMixerPath].FindMatchingGroups("Master").FirstOrDefault(g => g.name == AudioGroupType.None.ToString());
        mixerGroup.audioMixer.SetFloat(AudioGroupType.None.ToString() + "AttenuationVolume", value * m_audioSourceMaxVolume - 80);
    }

    public void Clear()
	{
        for (int i = 0; i < m_audioSources.Count; i++)
        {
            Destroy(m_audioSources[i]);
        }

		m_audioSources.Clear();
        m_audioClips.Clear();

        System.GC.Collect();
	}

    public float TotalVolume
    {
        get
        {
            return m_totalVolume;
        }

        set
        {
            m_totalVolume = value;
			ChangeVolume(AudioOpen, m_totalVolume, DefaultMainAudioMixerPath);
        }
    }


    public bool AudioOpen
    {
        get
        {
            return m_audioOpen;
        }
        set
        {
            m_audioOpen = value;
			ChangeVolume(m_audioOpen, TotalVolume, DefaultMainAudioMixerPath);
        }
    }

    public float SceneVolume
    {
        get
        {
            return m_sceneVolume;
        }
        set
        {
            m_sceneVolume = value;
			ChangeVolume(AudioGroupType.Scene, m_sceneVolume, DefaultMainAudioMixerPath);
        }
    }

    public float UiVolume
    {
        get
        {
            return m_uiVolume;
        }
        set
        {
            m_uiVolume = value;
			ChangeVolume(AudioGroupType.Ui, m_uiVolume, DefaultMainAudioMixerPath);
        }
    }

    public float BattleVolume
    {
        get
        {
            return m_battleVolume;
        }
        set
        {
            m_battleVolume = value;
			ChangeVolume(AudioGroupType.Battle, m_battleVolume, DefaultMainAudioMixerPath);
        }
    }
    
    public bool VolumeIncrease
    {
        get
        {
            return m_volumeIncrease;
        }
        set
        {
            m_volumeIncrease = value;
            // Only the cap changes here. Current mixer levels stay as they are until the next
            // volume setter or ChangeVolume call.
            m_audioSourceMaxVolume = m_volumeIncrease ? 100 : 80;
        }
    }

    private AudioClip LoadAudioClip(string audioName)
    {
        // Clips come from asset bundles under Audio/, while LoadAudioMixer takes mixers from
        // Resources under AudioMixer/.
        return AssetBundleManager.LoadAsset<AudioClip>(Path.Combine(DefaultAudioPath, audioName), Client.Main.Instance.AssetParameter);
    }

    private AudioMixer LoadAudioMixer(string audioName)
    {
        return (AudioMixer)Resources.Load(Path.Combine(DefaultAudioMixerPath, audioName));
     }
}
