/*
 * Holds the game's clips and two sources. PlaySfx layers one-shot effects on sfxSource without
 * cutting off earlier ones, while PlayBgm swaps bgmSource's clip and restarts it.
 */
using UnityEngine;

public class VoiceManager : MonoBehaviour
{
    public AudioSource bgmSource;
    public AudioSource sfxSource;
    public static VoiceManager instance;
    public AudioClip jump;
    public AudioClip penSkill;
    public AudioClip pencilSkill;
    public AudioClip cameraPlay;
    public AudioClip addScore;
    public AudioClip destroyObs;
    public AudioClip bgm;
    public AudioClip pickup;
    
    void Awake()
    {
        // Set in Awake so the instance exists before any Start runs.
        instance = this;
    }
    void Start()
    {
        PlayBgm(bgm);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlaySfx(AudioClip clip)
    {
        sfxSource.PlayOneShot(clip);
    }
    
    public void PlayBgm(AudioClip clip)
    {
        bgmSource.clip = clip;
        bgmSource.Play();
    }
}
