/*
 * Drives the volume of one AudioSource layer through timed fades. SetCommand picks the fade and
 * its length, then each Update call advances it by dt until it completes and the command returns
 * to NONE.
 */
using UnityEngine;

class LayerMusicSource
{
    private AudioSource speaker;
    private float curTime;
    private float time;
    private LayerMusicCommand command;

    public LayerMusicSource(AudioSource aSrc)
    {
        speaker = aSrc;
        curTime = 0;
        time = 0;
        command = LayerMusicCommand.NONE;
    }

    public void SetMute(bool isMute)
    {
        speaker.mute = isMute;
    }

    /// <summary>
    /// Restarts the timer on every call, so a new fade begins from zero elapsed time while the
    /// volume keeps its current value.
    /// </summary>
    public void SetCommand(LayerMusicCommand command, float commandTime)
    {
        this.command = command;
        curTime = 0;
        time = commandTime;
    }

    public void Update(float dt)
    {
        switch (command)
        {
            case LayerMusicCommand.FADE_IN:
                FadeIn(dt);
                break;
            case LayerMusicCommand.FADE_OUT:
                FadeOut(dt);
                break;
            default:
                break;
        }
    }

    private void FadeIn(float dt)
    {
        curTime += dt;
        if (curTime > time)
        {
            speaker.volume = 1;
            command = LayerMusicCommand.NONE;
        }
        else
        {
            // The ramp rises linearly: with time 2 and curTime 0.5, t is 0.25, and Max keeps a
            // louder current volume instead of lowering it.
            float t = curTime / time;
            speaker.volume = Mathf.Max(speaker.volume, t);
        }
    }

    private void FadeOut(float dt)
    {
        curTime += dt;
        if (curTime > time)
        {
            speaker.volume = 0;
            command = LayerMusicCommand.NONE;
        }
        else
        {
            float t = 1f - (curTime / time);
            speaker.volume = Mathf.Min(speaker.volume, t);
        }
    }
}
