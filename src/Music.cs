/*
 * Plays the level music and the crash and cheer sounds. Awake starts the track at volume 0, and it
 * stays silent until syncSong or checkSyncSong sets its position and the playing volume of 0.22.
 * ToggleMusic pauses and resumes it for the menu, and PlayerHasCrashed stops it for the wreck
 * sound.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
    
    [SerializeField]
    AudioSource Musicfile;
    [SerializeField]
    AudioSource WreckedSound;
    [SerializeField]
    AudioSource CheerSound;
    bool isMusicPlay = false;
    float musicTime = 0f;
    float currentMusicTime = 0f;

    private void Awake()
    {
        if (!isMusicPlay)
        {
            startMusic();
        }
    }

    public void startMusic()
    {
        if (!isMusicPlay)
        {
            Musicfile.Play();
            Musicfile.volume = 0f;
            isMusicPlay = true;
        }

    }

    public void PlayerHasCrashed()
    {
        Musicfile.Stop(); // Stop game music
        WreckedSound.Play(); // Play wrecked crash sound
    }

    public void ToggleMusic()
    {
        if (isMusicPlay)
        {
            currentMusicTime = Musicfile.time;
            Musicfile.Pause();
        }
        else
        {
            Musicfile.time = currentMusicTime;
            Musicfile.UnPause();
        }

        isMusicPlay = !isMusicPlay; // Toggle music variable

    }

    public void PlayCheerSound()
    {
        CheerSound.Play();
    }

    public void syncSong(float seconds)
    {
        Musicfile.volume = 0.22f; // magic number here - proper volume
        Musicfile.time = seconds;
    }

    public void checkSyncSong(float seconds)
    {
        // Current song position
        float songPosition = Musicfile.time;

       
        // Resyncs only when the drift exceeds 0.3 seconds either way. Example: with an expected
        // time of 10.0, a track playing at 10.4 jumps back to 10.0, while one at 10.2 is left
        // alone.
        if (songPosition > seconds && songPosition - seconds > .3f || songPosition < seconds && seconds - songPosition > .3f)
        {
            Musicfile.time = seconds;
            Musicfile.volume = 0.22f; // magic number here - proper volume
        }


    }

    public void QuerySongPosition()
    {
        Debug.Log(Musicfile.time);
    }
}
