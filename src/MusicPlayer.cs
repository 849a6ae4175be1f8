/*
 * Plays music through an AudioSource whose volume is recomputed every frame from three factors: a
 * settable volume, a fade factor and the global music preference. FadeIn, FadeOut and StartFade
 * each start a coroutine that moves the fade factor over time. Fading to zero destroys the
 * player's GameObject, as Stop does at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicPlayer : MonoSingleton<MusicPlayer>
{
    internal AudioSource source = null;
    private float fade = 1f;
    internal float volume = 1f;

    /// <summary>
    /// Advances t by deltaTime/duration each frame and lerps from the fade value held at the start,
    /// so 2 seconds at 60 fps takes about 120 frames. A duration of 0 makes t infinite, which Lerp
    /// clamps, so the goal is reached on the first step.
    /// </summary>
    IEnumerator Fade(float goal, float duration)
    {
        float t = 0;
        float origFade = this.fade;

        while (t < 1)
        {
            t += Time.deltaTime / duration;
            fade = Mathf.Lerp(origFade, goal, t);
            yield return new WaitForEndOfFrame();
        }
        
        if(goal == 0)
        {
            Destroy(this.gameObject);
        }
    }

    public void FadeIn(float duration)
    {
        StartCoroutine(Fade(1f, duration));
    }

    public void FadeOut(float duration)
    {
        StartCoroutine(Fade(0f, duration));
    }

    public void SetVolume(float amount)
    {
        volume = amount;
    }

    private void Start()
    {
        SetVolume(volume);
    }

    public void StartFade(float duration)
    {
        this.fade = 0f;
        StartCoroutine(Fade(1f, duration));
    }

    public void Stop()
    {
        Destroy(this.gameObject);
    }

    private void Update()
    {
        // Example: volume 0.5, fade 0.8 and preference 1 give 0.4. The source must be assigned
        // before the first Update.
        this.source.volume = this.volume * this.fade * Prefs.musicVolume;
    }
}
