using UnityEngine;

/// <summary>
/// BGM, jingle and SE players on one object that outlives scene loads; it is made on first use and
/// again whenever it is gone. Nothing plays while SaveData.enableSound is off.
/// </summary>
public static class SoundManager
{
    private static GameObject root;
    private static AudioSource bgm;
    private static AudioSource jingle;
    private static AudioSource se;
    private static Sound currentBgm;

    private static void Setup()
    {
        if (root != null)
        {
            return;
        }
        root = new GameObject("SoundManager");
        Object.DontDestroyOnLoad(root);
        bgm = root.AddComponent<AudioSource>();
        bgm.loop = true;
        jingle = root.AddComponent<AudioSource>();
        se = root.AddComponent<AudioSource>();
    }

    private static AudioClip LoadClip(Sound sound)
    {
        return Resources.Load<AudioClip>("Sound/" + sound);
    }

    /// <summary>
    /// The same BGM already playing goes on unless restart.
    /// </summary>
    public static void PlayBgm(Sound sound, bool restart = false)
    {
        if (!SaveData.enableSound)
        {
            return;
        }
        Setup();
        if (!restart && bgm.isPlaying && currentBgm == sound)
        {
            return;
        }
        currentBgm = sound;
        bgm.clip = LoadClip(sound);
        bgm.Play();
    }

    public static void StopBgm()
    {
        Setup();
        bgm.Stop();
    }

    public static void SetBgmVolume(float volume)
    {
        Setup();
        bgm.volume = volume;
    }

    public static void SetBgmPitch(float pitch)
    {
        Setup();
        bgm.pitch = pitch;
    }

    public static void PlayJingle(Sound sound)
    {
        if (!SaveData.enableSound)
        {
            return;
        }
        Setup();
        jingle.clip = LoadClip(sound);
        jingle.Play();
    }

    public static void StopJingle()
    {
        Setup();
        jingle.Stop();
    }

    public static bool IsJinglePlaying()
    {
        Setup();
        return jingle.isPlaying;
    }

    /// <summary>
    /// SEs overlap; a looped SE plays until StopAllSe.
    /// </summary>
    public static void PlaySe(Sound sound, bool loop = false)
    {
        if (!SaveData.enableSound)
        {
            return;
        }
        Setup();
        if (loop)
        {
            se.clip = LoadClip(sound);
            se.loop = true;
            se.Play();
        }
        else
        {
            se.PlayOneShot(LoadClip(sound));
        }
    }

    public static void StopAllSe()
    {
        Setup();
        se.Stop();
    }
}
