/*
 * Drives the main menu: it switches between four panels (main, play, options and credits), links
 * the audio controls to the AudioManager buses, and sets the difficulty before loading a stage
 * behind a white fade. Each panel has a pair of methods. The Out method plays "Out" on the panel's
 * animators and schedules the panel to be disabled. The In method cancels that pending disable and
 * plays "In". Awake fills the controls from the saved bus settings. Start then reapplies the mute
 * state and begins fading the white overlay away.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AudioManagement;
using System.Collections;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Animators for each panel, played together on every In or Out.
    /// </summary>
    public Animator[] main, play, options, credits;
    public GameObject mainP, playP, optionsP, creditsP;
    public Dropdown diff;
    public Slider musicS, SfxS;
    public Toggle musicT, SfxT;
    public Image whiteFade;
    public float fadeMult = 1;
    Coroutine fadingIn;
    /// <summary>
    /// One pending-disable slot per panel, indexed 0 main, 1 play, 2 options, 3 credits;
    /// SetInactive uses the same numbering.
    /// </summary>
    Coroutine[] hiding = new Coroutine[4];

    void Awake()
    {
        // Only the main panel stays visible at launch.
        playP.SetActive(false);
        optionsP.SetActive(false);
        creditsP.SetActive(false);

        musicS.value = AudioManager.GetBusVolume("Music");
        musicT.isOn = AudioManager.isBusMuted("Music");
        SfxS.value = AudioManager.GetBusVolume("SFX");
        SfxT.isOn = AudioManager.isBusMuted("SFX");
    }

    /// <summary>
    /// Pushes the restored toggle state back to the audio buses and saves it (true), after Awake
    /// has filled the controls (their change events may have saved the flipped mute).
    /// </summary>
    void Start() {
        if (SfxT.isOn) {
            AudioManager.MuteBus("SFX", true);
        } else {
            AudioManager.UnmuteBus("SFX", true);
        }
        if (musicT.isOn) {
            AudioManager.MuteBus("Music", true);
        } else {
            AudioManager.UnmuteBus("Music", true);
        }

        fadingIn = StartCoroutine(FadeIn());
    }

    public void FadeMainOut() {
        // The panel stays active for the 0.25 s delay in SetInactive so the Out animations can be
        // seen.
        hiding[0] = StartCoroutine(SetInactive(0));
        for (int i = 0; i < main.Length; i++) {
            main[i].Play("Out");
        }
    }

    public void FadeMainIn() {
        // Without this stop, a quick Out then In would still disable the panel after the delay.
        if (hiding[0] != null) StopCoroutine(hiding[0]);
        mainP.SetActive(true);
        for (int i = 0; i < main.Length; i++) {
            main[i].Play("In");
        }
    }

    public void FadePlayOut() {
        hiding[1] = StartCoroutine(SetInactive(1));
        for (int i = 0; i < play.Length; i++) {
            play[i].Play("Out");
        }
    }

    public void FadePlayIn() {
        if (hiding[1] != null) StopCoroutine(hiding[1]);
        playP.SetActive(true);
        for (int i = 0; i < play.Length; i++) {
            play[i].Play("In");
        }
    }

    public void FadeOptionsOut() {
        hiding[2] = StartCoroutine(SetInactive(2));
        for (int i = 0; i < options.Length; i++) {
            options[i].Play("Out");
        }
    }

    public void FadeOptionsIn() {
        if (hiding[2] != null) StopCoroutine(hiding[2]);
        optionsP.SetActive(true);
        for (int i = 0; i < options.Length; i++) {
            options[i].Play("In");
        }
    }

    public void FadeCreditsOut() {
        hiding[3] = StartCoroutine(SetInactive(3));
        for (int i = 0; i < credits.Length; i++) {
            credits[i].Play("Out");
        }
    }

    public void FadeCreditsIn() {
        if (hiding[3] != null) StopCoroutine(hiding[3]);
        creditsP.SetActive(true);
        for (int i = 0; i < credits.Length; i++) {
            credits[i].Play("In");
        }
    }

    /// <summary>
    /// The dropdown index picks the difficulty: 0 Easy, 1 Hard, 2 AxietyRush; any other index
    /// leaves GlobalVars.difficulty unchanged.
    /// </summary>
    public void SetDifficulty() {
        if (diff.value == 0) {
            GlobalVars.difficulty = GlobalVars.Difficulty.Easy;
        } else if (diff.value == 1) {
            GlobalVars.difficulty = GlobalVars.Difficulty.Hard;
        } else if (diff.value == 2) {
            GlobalVars.difficulty = GlobalVars.Difficulty.AxietyRush;
        }
    }

    public void PlayStage(string name) {
        StartCoroutine(FadeOut(name));
    }

    IEnumerator SetInactive(int i) {
        // The 0.25 s delay lets the "Out" animations play before the panel is disabled; the
        // matching "In" stops this coroutine if it runs within that window.
        yield return new WaitForSeconds(0.25f);
        // Indices outside 0–3 change nothing.
        if (i == 0) {
            mainP.SetActive(false);
        } else if (i == 1) {
            playP.SetActive(false);
        } else if (i == 2) {
            optionsP.SetActive(false);
        } else if (i == 3) {
            creditsP.SetActive(false);
        }
    }

    public IEnumerator FadeIn() {
        while (whiteFade.color.a > 0) {
            float alpha = whiteFade.color.a;
            // Each step lowers alpha by fadeMult times the last frame's duration; with fadeMult 1
            // and 60 fps frames, alpha drops by about 0.017 per step.
            alpha -= fadeMult * Time.deltaTime;
            whiteFade.color = new Color(1, 1, 1, alpha);
            yield return new WaitForSeconds(0.01f);
        }

        // The overlay is turned off once it is fully transparent; FadeOut turns it back on.
        whiteFade.gameObject.SetActive(false);
    }

    public IEnumerator FadeOut(string name) {
        // A fade-in still running would hold the alpha where it is.
        StopCoroutine(fadingIn);
        // FadeIn may have disabled the overlay, so it must be active again before it can be drawn.
        whiteFade.gameObject.SetActive(true);
        while (whiteFade.color.a < 1) {
            float alpha = whiteFade.color.a;
            alpha += fadeMult * Time.deltaTime;
            whiteFade.color = new Color(1, 1, 1, alpha);
            yield return new WaitForSeconds(0.01f);
        }

        // The scene loads only after alpha reaches 1, so the change happens behind a fully white
        // screen.
        SceneManager.LoadScene(name);
    }

    public void ToggleMute(string bus) {
        // Flips the bus's current mute state; the true argument matches the saving calls in Start.
        if (AudioManager.isBusMuted(bus)) {
            AudioManager.UnmuteBus(bus, true);
        } else {
            AudioManager.MuteBus(bus, true);
        }
    }

    public void SetVolume(string bus) {
        // Any bus name other than "Music" takes the SFX slider's value.
        if (bus == "Music") {
            AudioManager.ChangeBusVolume(bus, musicS.value, true);
        } else {
            AudioManager.ChangeBusVolume(bus, SfxS.value, true);
        }
    }

    public void Quit() {
        Application.Quit();
    }
}
