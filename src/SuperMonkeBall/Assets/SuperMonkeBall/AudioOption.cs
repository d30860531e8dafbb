/*
 * Binds a UI slider to the master volume: the slider starts at the saved value, and each change
 * updates the percent label, the mixer and PlayerPrefs, which SaveVolume then flushes to disk.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioOption : MonoBehaviour
{
    [SerializeField] private AudioMixer mixer;
    [SerializeField] private TextMeshProUGUI volumeValueText;

    private void Start()
    {
        var slider = GetComponentInChildren<Slider>();
        slider.value = PlayerPrefs.GetFloat("MainVol", 1);
    }

    public void ChangeVolume(float value)
    {
        volumeValueText.text = $"{Mathf.RoundToInt(value * 100)}%";
        // Converts the linear 0..1 slider value to decibels, e.g. 1 gives 0 dB and 0.1 gives -20
        // dB.
        mixer.SetFloat("MainVol", Mathf.Log10(value) * 20);
        PlayerPrefs.SetFloat("MainVol", value);
    }

    public void SaveVolume()
    {
        PlayerPrefs.Save();
    }
}
