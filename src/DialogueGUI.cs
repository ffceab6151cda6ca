using UnityEngine;
using AudioManagement;

public class DialogueGUI : MonoBehaviour {

	string text = string.Empty;
     
    void OnGUI() {

        GUI.Box (new Rect((int)(Screen.width*.25f), Screen.height-20, (int)(Screen.width*.5f), 40), text);

        if (GUI.Button (new Rect (Screen.width/2, Screen.height/2, 50, 40), "Play Dialogue")) {
            // Shows whatever PlayDialogue returns in the bottom box until DialogueEnded clears it.
            text = AudioManager.PlayDialogue("Alex", "Pop", transform, gameObject);
        }
    }

    /// <summary>
    /// Clears the caption box; the dialogue actor sends it to this endReceiver when the line ends.
    /// </summary>
    public void DialogueEnded() {
        text = string.Empty;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
