/*
 * Defines commands that adjust the background music and the AmbienceVolume mixer parameter through
 * SoundMgr. Run takes the frame time and returns true once the command has finished, or false
 * while it needs more calls. The play and stop commands finish in a single call. The fades
 * interpolate linearly over their given duration and snap to their end values when they complete.
 */
using UnityEngine;

public abstract class SoundCommand
{
    public abstract bool Run(float dt);
}

public class FadeInMusicCommand : SoundCommand
{
    private float curTime;
    private float time;

    public FadeInMusicCommand(float time)
    {
        this.time = time;
        curTime = 0;
    }

    public override bool Run(float dt)
    {
        SoundMgr sm = SoundMgr.Instance;
        curTime += dt;
        // This check comes before the division, so a zero duration finishes on the first call
        // without dividing. The test uses >=, so the final volume is exact.
        if (curTime >= time)
        {
            sm.SetBGMVolume(sm.musicVolume);
            return true;
        }

        // The target volume is re-read on each call: with time 1, curTime 0.25 and musicVolume
        // 0.8, the music is set to 0.2.
        float t = curTime / time;
        sm.SetBGMVolume(sm.musicVolume * t);

        return false;
    }
}

public class FadeInEnvironmentSoundCommand : SoundCommand
{
    private float curTime;
    private float time;

    public FadeInEnvironmentSoundCommand(float time)
    {
        this.time = time;
        curTime = 0;
    }

    public override bool Run(float dt)
    {
        SoundMgr sm = SoundMgr.Instance;
        curTime += dt;
        if (curTime >= time)
        {
            sm.SetBGMVolume(sm.musicVolume);
            sm.SetVolume("AmbienceVolume", sm.sfxVolume);
            return true;
        }

        float t = curTime / time;
        sm.SetBGMVolume(sm.musicVolume * t);
        sm.SetVolume("AmbienceVolume", sm.sfxVolume * t);

        return false;
    }
}

public class FadeOutEnvironmentSoundCommand : SoundCommand
{
    private float curTime;
    private float time;

    public FadeOutEnvironmentSoundCommand(float time)
    {
        this.time = time;
        curTime = 0;
    }

    public override bool Run(float dt)
    {
        SoundMgr sm = SoundMgr.Instance;
        curTime += dt;
        if (curTime >= time)
        {
            sm.SetBGMVolume(0);
            sm.SetVolume("AmbienceVolume", 0);
            return true;
        }

        // Ramps down from the configured levels: at curTime 0.75 with time 1, t is 0.25.
        float t = 1-(curTime / time);
        sm.SetBGMVolume(sm.musicVolume * t);
        sm.SetVolume("AmbienceVolume", sm.sfxVolume * t);

        return false;
    }
}

public class PlayEnvironmentSoundCommand : SoundCommand
{
    private string musicName;
    private string ambienceName;
    private float volume;
    public PlayEnvironmentSoundCommand(string musicName, string ambienceName, float volume = 1)
    {
        this.musicName = musicName;
        this.ambienceName = ambienceName;
        this.volume = volume;
    }

    public override bool Run(float dt)
    {
        SoundMgr sm = SoundMgr.Instance;
        sm.PlayMusic(musicName);
        sm.SetBGMVolume(volume * sm.musicVolume);
        // A null or empty ambience name stops any playing ambience instead of leaving the previous
        // one running.
        if (!string.IsNullOrEmpty(ambienceName))
        {
            sm.PlayMusicAMB(ambienceName);
            sm.SetVolume("AmbienceVolume", volume * sm.sfxVolume);
        }
        else
        {
            sm.StopMusicAMB();
        }
        return true;
    }
}

public class StopEnvironmentSoundCommand : SoundCommand
{
    public StopEnvironmentSoundCommand()
    {
    }

    public override bool Run(float dt)
    {
        SoundMgr sm = SoundMgr.Instance;
        sm.StopMusic();
        sm.StopMusicAMB();

        // Volumes are restored after stopping, so a later track starts at the configured levels
        // rather than at whatever a fade left.
        sm.SetBGMVolume(sm.musicVolume);
        sm.SetVolume("AmbienceVolume", sm.sfxVolume);
        return true;
    }
}
