/*
 * Plays one-shot clips through a single AudioSource, but only while the saved sound setting is on.
 * RefreshSoundButton saves the setting and shows the game panel's muted marker when sound is off.
 * Start applies the saved setting once, so the marker matches it.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip ziDiaoLuoClip;
    public AudioClip successClip;
    public AudioClip buttonClip;

    void Start()
    {
        RefreshSoundButton(CommonDefine.GetSound());
    }

    public void PlayZiDiaoLuoAudio()
    {
        PlayAudio(ziDiaoLuoClip);
    }

    public void PlaySuccessAudio()
    {
        PlayAudio(successClip);
    }

    public void PlayButtonAudio()
    {
        PlayAudio(buttonClip);
    }

    public void RefreshSoundButton(bool isOpen)
    {
        CommonDefine.SetSound(isOpen);
        GameManager.gameManagerInsta.gamePanel.closeSoundFlg.SetActive(!isOpen);
    }

    private void PlayAudio(AudioClip clip)
    {
        if (CommonDefine.GetSound())
        {
            audioSource.PlayOneShot(clip);
        }
    }
}
