/*
 * Plays one-shot score and UI click clips through a shared source reached via the static Instance
 * set in Awake, and mutes or unmutes three audio sources together while swapping the muted and
 * unmuted icons.
 */
using UnityEngine;

// is sfx controller

public class SfxController : MonoBehaviour  
{
    public static SfxController Instance;

	public AudioClip ScoreSound;
    public AudioClip UIClickSound;

    public AudioSource a_source;

    public AudioSource playerAudio;
    public AudioSource menuAudio;

    public GameObject unmutedIcon;
    public GameObject mutedIcon;

    private bool IsMuted;


    public void Awake()
    {
        Instance = this;
    }

    public void PlayScoreSound()
    {
    		a_source.PlayOneShot(ScoreSound);
    }

    public void PlayUIClickSound()
    {
        a_source.PlayOneShot(UIClickSound);
    }

    /// <summary>
    /// Each call flips IsMuted, so the three sources and both icons always switch together; IsMuted
    /// starts false, so the first call mutes.
    /// </summary>
    public void MuteAudio()
    {
        if (!IsMuted)
        {
            a_source.mute = true;
            playerAudio.mute = true;
            menuAudio.mute = true;

            unmutedIcon.SetActive(false);
            mutedIcon.SetActive(true);
            IsMuted = true;
        }
        else
        {
            a_source.mute = false;
            playerAudio.mute = false;
            menuAudio.mute = false;
            IsMuted = false;
            unmutedIcon.SetActive(true);
            mutedIcon.SetActive(false);
        }
    }
}
