using UnityEngine;
using AudioManagement;

public class GuiManagerExample : MonoBehaviour {

    public float musicVolume;
    public float SFXVolume;
    
    /// <summary>
    /// Last volumes sent to the bus; Update compares against these so ChangeBusVolume runs only
    /// when a slider moved.
    /// </summary>
    float mVol; 
    float sVol; 

	// Use this for initialization
	void Start () {

        musicVolume = AudioManager.GetBusVolume("Music");
        mVol = musicVolume;
        SFXVolume = AudioManager.GetBusVolume("SFX");
        sVol = SFXVolume;

        AudioManagement.AudioManager.PlaySound ("BGMusic", gameObject.transform);
        GameObject[] AG = GameObject.FindGameObjectsWithTag ("Finish");
        foreach(GameObject g in AG) {
            // Unmutes every object tagged "Finish"; each must carry an AudioGroup or GetComponent
            // returns null and this throws.
            g.GetComponent <AudioGroup>().SetMute(false);
        }
	}
    
	void OnGUI () {
        GUI.Box (new Rect(10, 10, 100, 40), "Music Volume");
        // The slider reads the live bus volume rather than musicVolume, so changes made elsewhere
        // show up here too; a value moved this frame is drawn until Update sends it to the bus,
        // or a later OnGUI pass would undo the move.
        musicVolume = GUI.HorizontalSlider (new Rect (20, 30, 80, 20), mVol != musicVolume ? musicVolume : AudioManager.GetBusVolume("Music"), 0.0f, 1.0f);

        GUI.Box (new Rect(10, 60, 100, 40), "SFX Volume");
        SFXVolume = GUI.HorizontalSlider (new Rect (20, 80, 80, 20), sVol != SFXVolume ? SFXVolume : AudioManager.GetBusVolume("SFX"), 0.0f, 1.0f);

        GUI.Box (new Rect(Screen.width-60, 10, 50, 100), string.Empty);

        if(GUI.Button(new Rect(Screen.width-55, 15, 40, 40), "Pop")) {
            AudioManager.PlaySound("Pop", gameObject.transform);
        }

        if(GUI.Button(new Rect(Screen.width-55, 60, 40, 40), "Ice")) {
            AudioManager.PlaySound("Ice", gameObject.transform);
        }
	}

	// Update is called once per frame
	void Update () {

        // Exact float comparison is enough because both values come from the same slider result.
        if (mVol != musicVolume) {
            AudioManager.ChangeBusVolume("Music", musicVolume);
            mVol = musicVolume;
        }
        if(sVol != SFXVolume) {
            AudioManager.ChangeBusVolume("SFX", SFXVolume);
            sVol = SFXVolume;
        }
	}
}
