/*
 * Drives the Metal playlist from an on-screen panel. It tracks playing and paused in local flags,
 * so one button slot shows start, resume or pause; the flags are never read back from
 * AudioManager.
 */
using UnityEngine;
using AudioManagement;

public class PlaylistGuiControls : MonoBehaviour {
    
	bool playing = false;
    bool paused = true; 
    void OnGUI() {
        GUI.Box (new Rect(Screen.width/2 - 110, 10, 220, 100), "Playlist Controls");

        if (!playing) {
            if (GUI.Button (new Rect (Screen.width/2 - 100, 40, 60, 50), "Play")) {
                AudioManager.PlayPlaylist("Metal");
                playing = true;
                paused = false;
            }
        }

        if (playing && paused) {
            if (GUI.Button (new Rect (Screen.width/2 - 100, 40, 60, 50), "Play")) {
                AudioManager.ResumePlaylist("Metal");
                paused = false;
            }
        }

        if (playing && !paused) {
            if (GUI.Button (new Rect (Screen.width/2 - 100, 40, 60, 50), "Pause")) {
                AudioManager.PausePlaylist("Metal");
                paused = true;
            }
        }

        if (GUI.Button (new Rect (Screen.width/2 - 30, 40, 60, 50), "Stop")) {
			// Stop acts only while playing and resets paused, so the next Play restarts through
			// PlayPlaylist instead of resuming.
			if(playing) {
				AudioManager.StopPlaylist("Metal");
				playing = false;
				paused = true;
			}
        }

		// Next is not gated by the flags and changes neither of them.
		if (GUI.Button (new Rect (Screen.width/2 + 40, 40, 60, 50), "Next")) {
			AudioManager.PlaylistPlayNext("Metal");
		}
    }
}
