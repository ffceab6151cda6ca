using UnityEngine;
using UnityEngine.UI;
using AudioManagement;

public class DialogueOnClick : MonoBehaviour {

	public string actorName;
	public string lineName;
	public Text text;
	void OnMouseDown () {

        // Only starts a line when this actor is not already speaking, so clicks during a line do
        // nothing.
        if(!AudioManager.isDialogueActorPlaying(actorName)) {
		    text.text = AudioManager.PlayDialogue(actorName, lineName, transform, gameObject);
        }
	}

    /// <summary>
    /// Clears the caption text; the dialogue actor sends it to this endReceiver when the line ends.
    /// </summary>
    public void DialogueEnded() {
        text.text = string.Empty;
    }
}
