/*
 * Draws a 300-pixel panel at the bottom centre with four buttons. Each button passes one state
 * name to AudioManager.SetEnumParameter for the ExampleEnum parameter.
 */
using UnityEngine;
using AudioManagement;

public class ParameterGUI : MonoBehaviour {
     
    void OnGUI() {

        GUI.Box (new Rect(Screen.width/2 - 150, Screen.height-100, 300, 100), "Parameter Controls");

        // Buttons are 60 pixels wide, placed at 70-pixel steps starting 10 pixels inside the
        // panel.
        if (GUI.Button (new Rect (Screen.width/2 - 150+10, Screen.height-50, 60, 50), "Normal")) {
			AudioManager.SetEnumParameter("ExampleEnum", "Normal");
        }

        if (GUI.Button (new Rect (Screen.width/2 - 150+80, Screen.height-50, 60, 50), "Slow")) {
			AudioManager.SetEnumParameter("ExampleEnum", "Slow");
        }

        if (GUI.Button (new Rect (Screen.width/2 - 150+150, Screen.height-50, 60, 50), "Stop")) {
            AudioManager.SetEnumParameter("ExampleEnum", "Stop");
        }

        if (GUI.Button (new Rect (Screen.width/2 - 150+220, Screen.height-50, 60, 50), "Reverse")) {
            AudioManager.SetEnumParameter("ExampleEnum", "Reverse");
        }
    }
}
