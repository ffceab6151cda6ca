/*
 * Builds the scenes Menu, Game and AudioDemo entirely in code and registers each builder with Host
 * under its scene name. Make, Add and Label create objects that can be parented or start inactive.
 * Manager and Group set up an AudioManager with named buses and sound groups, each group a child
 * object with its own AudioSource and one clip from Resources. Menu hangs UI controls under their
 * panels and wires their change events to MenuManager. Game fills a GameManager with spawn spots,
 * a Person built as an asset, hint texts, an anxiety meter and fades, and AudioDemo adds a looping
 * music group, a Playlist with a pitch effect, an actor line and the example GUI scripts.
 */
using System;
using System.Collections.Generic;
using AudioManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes Menu, Game and AudioDemo, built in code with just the objects and values the scripts read,
/// and wired as a scene wires them.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Menu", Menu);
        Host.RegisterScene("Game", Game);
        Host.RegisterScene("AudioDemo", AudioDemo);
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        // The parent is set before SetActive, so the active-in-hierarchy check made there already
        // sees the parent's state.
        if (parent != null) g.transform.parent = parent.transform;
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Each call makes a new object with the given name; components that must share an object are
    /// added to it directly, as in Group and AudioDemo.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component { return Make(name, parent).AddComponent<T>(); }

    static Text Label(string name, string text, GameObject parent, Color color)
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        t.color = color;
        return t;
    }

    static AudioManager Manager(params string[] buses)
    {
        var m = Add<AudioManager>("AudioManager");
        m.MakeSingleton = true;
        m.createPlayerPrefs = true;
        foreach (var b in buses) m.AddBus(b);
        return m;
    }

    static AudioGroup Group(AudioManager m, string name, string bus, string clip)
    {
        var g = Make(name, m.gameObject);
        g.AddComponent<AudioSource>();
        var group = g.AddComponent<AudioGroup>();
        group.Bus = bus;
        // Clips are loaded from Resources under Clips/, and every group here uses its own name as
        // the clip name.
        group.AddSound(Resources.Load<AudioClip>("Clips/" + clip));
        m.audioGroups.Add(group);
        return group;
    }

    static void Menu()
    {
        Manager("Music", "SFX");
        var menu = Add<MenuManager>("MenuManager");
        // The out parameter puts the panel's one-element Animator array straight into the matching
        // MenuManager field, while the panel object itself is returned for the other field.
        GameObject Panel(string name, string title, out Animator[] animators)
        {
            var p = Make(name);
            animators = new[] { p.AddComponent<Animator>() };
            Label(name + "Title", title, p, Color.white);
            return p;
        }
        menu.mainP = Panel("MainPanel", "Crowd: Play / Options / Credits / Quit", out menu.main);
        menu.playP = Panel("PlayPanel", "Choose a difficulty", out menu.play);
        menu.optionsP = Panel("OptionsPanel", "Music and SFX", out menu.options);
        menu.creditsP = Panel("CreditsPanel", "Made by the crowd team", out menu.credits);
        // Controls are parented to their panels, so they count as active only while that panel is
        // active.
        menu.diff = Add<Dropdown>("Difficulty", menu.playP);
        // Each listener drops the new value; the bus name passed to SetVolume and ToggleMute is
        // the only thing that tells the two sliders and the two toggles apart.
        menu.diff.onValueChanged.AddListener(v => menu.SetDifficulty());
        menu.musicS = Add<Slider>("MusicSlider", menu.optionsP);
        menu.musicS.onValueChanged.AddListener(v => menu.SetVolume("Music"));
        menu.SfxS = Add<Slider>("SFXSlider", menu.optionsP);
        menu.SfxS.onValueChanged.AddListener(v => menu.SetVolume("SFX"));
        menu.musicT = Add<Toggle>("MusicMute", menu.optionsP);
        menu.musicT.onValueChanged.AddListener(v => menu.ToggleMute("Music"));
        menu.SfxT = Add<Toggle>("SFXMute", menu.optionsP);
        menu.SfxT.onValueChanged.AddListener(v => menu.ToggleMute("SFX"));
        menu.whiteFade = Add<Image>("WhiteFade");
        menu.whiteFade.color = new Color(1, 1, 1, 1);
    }

    static GameManager.Message[] Messages(params string[] texts)
    {
        // Only the message field is set; the {0} in each text is a format slot.
        return Array.ConvertAll(texts, t => new GameManager.Message { message = t });
    }

    static GameObject Person(Material blonde, Material black, Material brunette)
    {
        // The root is made with new GameObject rather than Make and is left unparented; its parts
        // hang under it.
        var root = new GameObject("Person");
        var p = root.AddComponent<Person>();
        GameObject Part(string name, bool hair = false)
        {
            // Parts start inactive; of the parts, only the hair ones carry a SkinnedMeshRenderer,
            // whose material name Program prints in brackets.
            var g = Make(name, root, false);
            if (hair) g.AddComponent<SkinnedMeshRenderer>();
            return g;
        }
        p.female = Part("Female");
        p.longHairF = Part("LongHairF", true);
        p.mediumHairF = Part("MediumHairF", true);
        p.shortHairF = Part("ShortHairF", true);
        p.casualF = new[] { Part("CasualTopF"), Part("CasualPantsF") };
        p.dressyF = Part("DressF");
        p.semiDressF = new[] { Part("BlouseF"), Part("SkirtF") };
        p.male = Part("Male");
        p.longHairM = Part("LongHairM", true);
        p.mediumHairM = Part("MediumHairM", true);
        p.shortHairM = Part("ShortHairM", true);
        p.casualM = new[] { Part("TShirtM"), Part("JeansM") };
        p.dressyM = new[] { Part("SuitJacketM"), Part("SuitPantsM") };
        p.semiDressM = new[] { Part("ShirtM"), Part("ChinosM") };
        p.blonde = blonde;
        p.black = black;
        p.brunette = brunette;
        p.outline = new Material(Shader.Find("Outlined/Silhouette Only"));
        SkinnedMeshRenderer Body(string name)
        {
            var r = Make(name, root).AddComponent<SkinnedMeshRenderer>();
            // Body and Head each get two materials, Skin then Highlight; Program prints the shader
            // of index 1 on mat.
            r.sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Skin" }, new Material(Shader.Find("Standard")) { name = "Highlight" } };
            return r;
        }
        p.mat = Body("Body");
        p.mat2 = Body("Head");
        return root;
    }

    static void Game()
    {
        var m = Manager("Music", "SFX");
        Group(m, "Female", "SFX", "Female");
        Group(m, "Male", "SFX", "Male");
        var gm = Add<GameManager>("GameManager");
        // Six spots along x at i * 2 - 5, which gives -5, -3, -1, 1, 3 and 5.
        gm.peopleLocations = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            gm.peopleLocations[i] = Make("Spot" + (i + 1)).transform;
            gm.peopleLocations[i].position = new Vector3(i * 2 - 5, 0, 0);
        }
        Material Hair(string name) { return new Material(Shader.Find("Standard")) { name = name }; }
        gm.person = Host.AsAsset(() => Person(Hair("Blonde"), Hair("Black"), Hair("Brunette")));
        gm.HairColorM = Messages("Find the person with {0} hair.", "I'm sure their hair wasn't {0}...", "Whatever you do, don't pick {0} hair.");
        gm.HairTypeM = Messages("Their hair is {0}.", "I don't think their hair was {0}.", "It was not {0} hair, I'm certain.");
        gm.DressTypeM = Messages("They are dressed {0}.", "They definitely weren't dressed {0}.");
        gm.SexM = Messages("The person is {0}.", "The person is not {0}.");
        gm.messageText = Label("Hint", string.Empty, null, Color.white);
        var meter = Add<AnxietyMeter>("AnxietyMeter");
        meter.Face = Add<Image>("Face", meter.gameObject);
        meter.Stage1 = new Color(0, 1, 0);
        meter.Stage2 = new Color(0.5f, 1, 0);
        meter.Stage3 = new Color(1, 1, 0);
        meter.Stage4 = new Color(1, 0.5f, 0);
        meter.Stage5 = new Color(1, 0, 0);
        // The face starts on Stage1; the stages run green, yellow-green, yellow, orange and red.
        meter.Face.color = meter.Stage1;
        gm.meter = meter;
        gm.fade = Add<Image>("BlackFade");
        // The black fade here and the end text below start with alpha 0, so they are invisible
        // until changed.
        gm.fade.color = new Color(0, 0, 0, 0);
        gm.whiteFade = Add<Image>("WhiteFade");
        gm.whiteFade.color = new Color(1, 1, 1, 1);
        gm.endText = Label("EndText", "Too anxious... you lost them in the crowd.", null, new Color(1, 1, 1, 0));
        gm.cameraAni = Add<Animator>("Camera");
        gm.hand = Add<Animator>("Hand");
        gm.NextLevel = "Menu";
    }

    static void AudioDemo()
    {
        var m = Manager("Music", "SFX");
        var music = Group(m, "BGMusic", "Music", "BGMusic");
        music.loop = true;
        Group(m, "Pop", "SFX", "Pop");
        // Tagged Finish, so in this scene a search for that tag finds only the Ice group's object.
        Group(m, "Ice", "SFX", "Ice").gameObject.tag = "Finish";

        var metal = Make("Metal", m.gameObject);
        metal.AddComponent<AudioSource>();
        metal.AddComponent<AudioSource>();
        var list = metal.AddComponent<Playlist>();
        list.Bus = "Music";
        // The playlist does not start by itself; its two songs are intro then riff, in list order.
        list.playOnStart = false;
        list.AddSong(Resources.Load<AudioClip>("Clips/MetalIntro"));
        list.AddSong(Resources.Load<AudioClip>("Clips/MetalRiff"));
        var effect = metal.AddComponent<ParameterEffect>();
        effect.aParams = Resources.Load<AudioParameters>("AudioParams");
        effect.parameter = AudioParameterType.aEnum;
        effect.parameterName = "ExampleEnum";
        effect.SetProperty("Pitch");
        effect.objectType = AudioObjectType.Playlist;
        effect.SetEnumInts();
        effect.GetParameter();
        effect.SetInitialCurve();
        float[] pitches = { 1, 0.5f, 0, -1 };
        // Keyframes 0 to 3 get 1, 0.5, 0 and -1 in turn, with i also as the third argument; a
        // pitch of -1 plays a clip backwards in the AudioSource used here.
        for (int i = 0; i < pitches.Length; i++) effect.ChangeKeyframeValue(i, pitches[i], i);
        effect.TransitionTime = 1;
        list.pitchParam = effect;
        list.pitchParamSet = true;
        m.playlists.Add(list);

        var alex = Make("Alex", m.gameObject);
        alex.AddComponent<AudioSource>();
        var actor = alex.AddComponent<ActorGroup>();
        actor.Bus = "SFX";
        var line = actor.AddLine();
        line.lineName = "Pop";
        line.type = ActorGroup.LineGroup.groupType.single;
        actor.AddLineFile(line, "Clips/AlexPop");
        actor.singleLines[line.position].dialogue = "Alex: Did you hear that pop?";
        m.actors.Add(actor);

        Add<GuiManagerExample>("GuiManager");
        Add<VolumeGui>("VolumeGui");
        Add<PlaylistGuiControls>("PlaylistGui");
        Add<ParameterGUI>("ParameterGui");
        Add<DialogueGUI>("DialogueGui");
        // The actor and line names match the Alex object and the Pop line set above, and the
        // Caption label receives the text.
        var click = Add<DialogueOnClick>("DialogueClick");
        click.actorName = "Alex";
        click.lineName = "Pop";
        click.text = Label("Caption", string.Empty, null, Color.white);
    }
}
