/*
 * Shows a slider for the Music bus volume and writes changes back to that bus from Update.
 */
using UnityEngine;
using AudioManagement;

public class VolumeGui : MonoBehaviour {

    public float musicVolume;
    
    float mVol; 

	// Use this for initialization
	void Start () {

        musicVolume = AudioManager.GetBusVolume("Music");
        mVol = musicVolume;
	}
    
	void OnGUI () {
        GUI.Box (new Rect(10, 10, 100, 40), "Music Volume");
        musicVolume = GUI.HorizontalSlider (new Rect (20, 30, 80, 20), mVol != musicVolume ? musicVolume : AudioManager.GetBusVolume("Music"), 0.0f, 1.0f);
	}

	// Update is called once per frame
	void Update () {

        // mVol holds the last value sent, so the bus is written only on frames after the slider
        // has moved.
        if (mVol != musicVolume) {
            AudioManager.ChangeBusVolume("Music", musicVolume);
            mVol = musicVolume;
        }
	}
}
