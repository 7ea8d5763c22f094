/*
 * Wraps one pooled AudioSource. Play sets spatial blend, pitch and looping, and may parent the
 * source to a transform so the sound follows it. Once a one-shot ends, the source returns under
 * the manager.
 */
using System.Collections;
using UnityEngine;

public class AudioObject : MonoBehaviour {

    private AudioSource myAudioSource;
    private Transform myTransform;

    void Awake()
    {
        myAudioSource = GetComponent<AudioSource>();
        myTransform = transform;
    }

    public void Play(AudioClip clip, bool _3D, bool randomPitch, Transform attachTo, bool loop)
    {
        myAudioSource.spatialBlend = (_3D ? 1 : 0);
        myAudioSource.pitch = (randomPitch ? Random.Range(0.75f, 1.25f) : 1);
        myAudioSource.loop = loop;
        if (attachTo != null)
        {
            myTransform.parent = attachTo.transform;
            myTransform.localPosition = Vector3.zero;
            if (!loop)
            { StartCoroutine("OnClipComplete", clip.length / myAudioSource.pitch); }
        }
        if (!loop)
        {
            // One-shots leave clip untouched; looping needs clip set and then Play.
            myAudioSource.PlayOneShot(clip);
        }
        else
        {
            myAudioSource.clip = clip;
            myAudioSource.Play();
        }
    }

    public void ChangePitch(float pitch)
    {
        myAudioSource.pitch = pitch;
    }

    /// <summary>
    /// Also cancels the pending return and puts the object back under the manager with unit scale.
    /// </summary>
    public void Stop()
    {
        myAudioSource.Stop();
        StopCoroutine("OnClipComplete");
        myTransform.parent = AudioManager.AudioTransform;
        myTransform.localPosition = Vector3.zero;
        myTransform.localScale = Vector3.one;
    }

    IEnumerator OnClipComplete(float clipLength)
    {
        yield return new WaitForSeconds(clipLength);
        myTransform.parent = AudioManager.AudioTransform;
        myTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Reports false when the source is gone.
    /// </summary>
    public bool IsPlaying { get { if (myAudioSource != null) { return myAudioSource.isPlaying; } else { return false; } } }

    public float Volume { get { return myAudioSource.volume; } set { myAudioSource.volume = value; } }

}
