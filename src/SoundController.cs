/*
 * Routes every sound through one object that is made on first use and kept across scenes. It has
 * four AudioSources, so an effect, a random effect, the BGM and the environmental track can each
 * play without stopping the others. The two looping tracks remember their last name and volume
 * even while GameData's BGM switch is off, so a later call with an empty name starts the
 * remembered track.
 */
using UnityEngine;

/// <summary>
/// Plays sound effects, random ambient effects, the BGM and the environmental track, each on its own
/// AudioSource of one object kept across scenes. Clips are loaded by name from Resources/Sound/.
/// </summary>
public class SoundController : MonoBehaviour
{
    private static SoundController instance;

    private AudioSource se;
    private AudioSource random_se;
    private AudioSource bgm;
    private AudioSource environmental;

    // 最後に流した曲 (名前なしで呼ばれたらもう一度流す)
    private string bgm_name = string.Empty;
    private float bgm_volume;
    private string environmental_name = string.Empty;
    private float environmental_volume;

    public static SoundController GetInstance()
    {
        if (null == instance)
        {
            GameObject obj = new GameObject("SoundController");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<SoundController>();
            instance.se = obj.AddComponent<AudioSource>();
            instance.random_se = obj.AddComponent<AudioSource>();
            instance.bgm = obj.AddComponent<AudioSource>();
            instance.bgm.loop = true;
            instance.environmental = obj.AddComponent<AudioSource>();
            instance.environmental.loop = true;
        }
        return instance;
    }

    /// <summary>
    /// Loads the clip again on every call. Calling Play on a source that is still sounding restarts
    /// it with the new clip, so a second effect sent to the same source cuts off the first.
    /// </summary>
    private static void Play(AudioSource source, string name, float volume)
    {
        source.clip = Resources.Load<AudioClip>("Sound/" + name);
        source.volume = volume;
        source.Play();
    }

    public void PlaySEWithVolume(string se_name, float volume = 1.0f)
    {
        if (!GameData.GetInstance().IsSE)
        {
            return;
        }
        Play(se, se_name, volume);
    }

    public void PlaySE(string se_name, float volume)
    {
        PlaySEWithVolume(se_name, volume);
    }

    public void PlayRandumSEWithVolume(string se_name, float volume)
    {
        if (!GameData.GetInstance().IsSE)
        {
            return;
        }
        Play(random_se, se_name, volume);
    }

    public void PlayBGMWithVolume(string name, float volume)
    {
        // An empty name keeps the stored name and volume, and the volume argument is then ignored:
        // after PlayBGMWithVolume("field", 0.5f) with BGM switched off, a later
        // PlayBGMWithVolume("", 0f) with BGM switched on plays field at 0.5.
        if (string.Empty != name)
        {
            bgm_name = name;
            bgm_volume = volume;
        }
        if (!GameData.GetInstance().IsBGM || string.Empty == bgm_name)
        {
            return;
        }
        Play(bgm, bgm_name, bgm_volume);
    }

    public void PlayEnvironmentalBGM(string name, float volume)
    {
        if (string.Empty != name)
        {
            environmental_name = name;
            environmental_volume = volume;
        }
        if (!GameData.GetInstance().IsBGM || string.Empty == environmental_name)
        {
            return;
        }
        Play(environmental, environmental_name, environmental_volume);
    }

    // ゲームが止めた曲は忘れる (設定のOFFだけは keep で覚えておき、ONでもう一度流す)
    public void StopBGM(bool keep = false)
    {
        bgm.Stop();
        if (!keep)
        {
            bgm_name = string.Empty;
        }
    }

    /// <summary>
    /// Stops without forgetting the track, so the next empty-name PlayEnvironmentalBGM call starts
    /// it again; ResetEnvironmentalBGM does the opposite and forgets without stopping.
    /// </summary>
    public void StopEnvironmentalBGM()
    {
        environmental.Stop();
    }

    /// <summary>
    /// 環境音を忘れる (BGMを戻しても流れないように)
    /// </summary>
    public void ResetEnvironmentalBGM()
    {
        environmental_name = string.Empty;
        environmental_volume = 0f;
    }

    public void StopSE()
    {
        se.Stop();
        random_se.Stop();
    }
}
