/*
 * Holds an actor's dialogue lines, each either one clip or a group of clips. Each Play call plays
 * one clip, loaded from Resources, and returns that clip's dialogue text. AddLine, AddLineFile,
 * RemoveLine, MoveLineUp/Down and SwitchGroupType keep each line's position equal to its index in
 * lines, with singleLines keyed by those positions. Init must run before Play: it indexes group
 * lines by position and builds name lookups when the actor is under the manager. A group's order
 * state is copied onto the actor registered under the same name, and the actor leaves the manager
 * when the scene it started in unloads.
 */
using AudioManagement;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AudioManagement
{
    [Serializable]
    public class ActorGroup : AudioObject
    {
        /// <summary>
        /// One clip, stored as a path for Resources.Load, with its own volume factor and the
        /// dialogue text that Play returns.
        /// </summary>
        [Serializable]
        public class LineSingle
        {
            public int position;
            public string clip;
            public string lineName = string.Empty;
            public float volume = 1f;
            public string dialogue = string.Empty;
        }
        /// <summary>
        /// One entry in lines. For a group line, its clips play in rotation or at random. For a
        /// single line, the clip lives in singleLines under the same position instead.
        /// </summary>
        [Serializable]
        public class LineGroup
        {
            public int position;
            public bool foldout;
            public enum groupType
            {
                single,
                group,
            }

            /// <summary>
            /// Next index to play in ordered mode; IncreaseOrder advances and wraps it.
            /// </summary>
            [HideInInspector]
            public int orderedPlay = 0;
            /// <summary>
            /// Index of the clip chosen by the last Play; Volume reads that clip's volume factor.
            /// </summary>
            public int currentClip = 0;
            public string lineName = string.Empty;
            public List<LineSingle> clips = new List<LineSingle>();
            public groupType type = groupType.group;
            public bool playRandom = true;
            /// <summary>
            /// Index last picked at random, which PickRandom will not pick on its next call; -1
            /// means nothing has been picked yet.
            /// </summary>
            [HideInInspector]
            public int lastPlayed = -1;
        }
        /// <summary>
        /// Mirrors LineGroup.groupType and records which kind of line the last Play used, so Volume
        /// knows where to read the clip volume.
        /// </summary>
        public enum groupType
        {
            single,
            group,
        }
        /// <summary>
        /// Aliases the GameObject name; Play overwrites it with its group argument.
        /// </summary>
        public string actorName
        {
            get { return name; }
            set { name = value; }
        }

        LineSingle currentSingle;
        LineGroup currentGroup;
        public List<LineGroup> lines = new List<LineGroup>();
        /// <summary>
        /// Single-line clips keyed by LineGroup.position, kept up to date by the editing methods
        /// below.
        /// </summary>
        public Dictionary<int, LineSingle> singleLines = new Dictionary<int, LineSingle>();
        /// <summary>
        /// Group lines keyed by position. Init fills it from lines only when the actor is under the
        /// manager, and Play looks groups up here.
        /// </summary>
        public Dictionary<int, LineGroup> groupedLines = new Dictionary<int, LineGroup>();
        /// <summary>
        /// Maps lineName to position for both kinds of line; Init builds it.
        /// </summary>
        public Dictionary<string, int> linePositions = new Dictionary<string, int>();

        /// <summary>
        /// Bounds, in octaves, for the random pitch offset used by RandomPitch.
        /// </summary>
        public float lowPitch = -0.05f;
        public float highPitch = 0.05f;
        public bool randomPitch = false;
        public bool useDelay = false;
        /// <summary>
        /// Bounds in seconds for the random start delay used when useDelay is set.
        /// </summary>
        public float maxDelay = 0.1f;
        public float minDelay = 0f;
        public bool noOverlap = true;    
        public int indexPosition;

        groupType currentType;
        public GameObject endReceiver;
        /// <summary>
        /// Next position that AddLine hands out; RemoveLine steps it back.
        /// </summary>
        int currentPosition = 0;

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key. So two lines sharing a
        /// lineName, or a group position already present in groupedLines, stop Init at that point.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (underManager)
            {
                foreach (LineGroup l in lines)
                {
                    // Single lines are skipped here because they are already in singleLines.
                    if (l.type == LineGroup.groupType.group)
                    {
                        groupedLines.Add(l.position, l);
                    }
                }
                foreach (KeyValuePair<int, LineSingle> l in singleLines)
                {
                    linePositions.Add(l.Value.lineName, l.Key);
                }
                foreach (KeyValuePair<int, LineGroup> l in groupedLines)
                {
                    linePositions.Add(l.Value.lineName, l.Key);
                }
            }

            SceneManager.sceneUnloaded += LevelUnloaded;

            initialized = true;
        }

        /// <summary>
        /// Runs for every unloaded scene, but acts only when destroyAfterLevel is set and the
        /// unloaded scene has the name of the scene that was active at Init.
        /// </summary>
        void LevelUnloaded(Scene scene)
        {
            if (destroyAfterLevel && scene.name == startingLevel.name)
            {
                // Dialogue under this name is stopped before the actor and its GameObject are
                // removed.
                AudioManager.StopAllActorDialogue(actorName);
                if (manager.logEvents)
                {
                    Debug.Log("Actor " + actorName + " removed from manager.");
                }
                RemoveFromManager();
            }
        }

        /// <summary>
        /// Registers this actor with the manager, reparents it under the manager's object and marks
        /// it for removal with its scene, then runs Init.
        /// </summary>
        public void LoadToManager()
        {
            manager = AudioManager.Instance;
            underManager = true;
            destroyAfterLevel = true;

            gameObject.transform.SetParent(AudioManager.Instance.gameObject.transform);

            // Any actor already registered under this name is removed and destroyed first. The Add
            // calls below then do not hit a duplicate key, and the newest actor takes the name.
            if (manager.actorNames.ContainsKey(actorName))
            {
                manager.actorNames[actorName].RemoveFromManager();
                manager.actors.Add(this);
                manager.actorNames.Add(actorName, this);
            }
            else
            {
                manager.actors.Add(this);
                manager.actorNames.Add(actorName, this);
            }

            // Init runs after registration, so underManager is already true and the lookup tables
            // get built.
            Init();

            if (manager.logEvents)
            {
                Debug.Log("Actor " + actorName + " added to manager.");
            }
        }

        /// <summary>
        /// soundPosition indexes lines, which RemoveLine and the move methods keep equal to each
        /// line's position. Returns the dialogue text of the clip that plays, or an empty string
        /// when nothing plays.
        /// </summary>
        public string Play(string group, int soundPosition)
        {
            string theLine = string.Empty;

            // Renames the GameObject, and with it actorName, to the group argument before any
            // lookup by actorName below.
            name = group;

            SetMute(mute);

            if (lines.Count == 0)
            {
                if (!manager.ignoreMissing)
                {
                    Debug.LogError(actorName + " does not contain any Dialogue!");
                }
                return string.Empty;
            }
            // The line's position, not its list index, is the key into singleLines and
            // groupedLines.
            int pos = lines[soundPosition].position;

            if (lines[soundPosition].type == LineGroup.groupType.single)
            {
                currentType = groupType.single;
                // singleLines[pos] throws KeyNotFoundException if no clip file has been added to
                // this single line.
                currentSingle = singleLines[pos];

                if (currentSingle.clip == string.Empty)
                {
                    if (!manager.ignoreMissing)
                    {
                        Debug.LogError(currentSingle.lineName + " does not contain any clips!");
                    }
                    return string.Empty;
                }
                theLine = currentSingle.dialogue;
                sources[0].clip = Resources.Load(currentSingle.clip) as AudioClip;
            }
            else if (lines[soundPosition].type == LineGroup.groupType.group)
            {
                currentType = groupType.group;
                currentGroup = groupedLines[pos];

                // check for single elements 
                if (currentGroup.playRandom && currentGroup.clips.Count > 1)
                {
                    // With more than one clip, PickRandom returns an index other than the previous
                    // random pick.
                    currentGroup.currentClip = PickRandom(currentGroup);
                    if (currentGroup.clips[currentGroup.currentClip].clip == string.Empty)
                    {
                        if (!manager.ignoreMissing)
                        {
                            Debug.LogError(currentGroup.lineName + " contains an empty clip!");
                        }
                        return string.Empty;
                    }
                    theLine = currentGroup.clips[currentGroup.currentClip].dialogue;
                    sources[0].clip = Resources.Load(currentGroup.clips[currentGroup.currentClip].clip) as AudioClip;
                }
                else if (currentGroup.clips.Count > 1)
                {
                    // Ordered mode plays clips[orderedPlay] and then advances it, so with three
                    // clips successive calls play 0, 1, 2, 0.
                    if (currentGroup.clips[currentGroup.orderedPlay].clip == string.Empty)
                    {
                        if (!manager.ignoreMissing)
                        {
                            Debug.LogError(currentGroup.lineName + " contains an empty clip!");
                        }
                        return string.Empty;
                    }
                    theLine = currentGroup.clips[currentGroup.orderedPlay].dialogue;
                    sources[0].clip = Resources.Load(currentGroup.clips[currentGroup.orderedPlay].clip) as AudioClip;
                    currentGroup.currentClip = currentGroup.orderedPlay;
                    IncreaseOrder(currentGroup);
                }
                else
                {
                    // With one clip or none, clip 0 always plays, and an empty list is treated
                    // like an empty clip.
                    if (currentGroup.clips.Count == 0 || currentGroup.clips[0].clip == string.Empty)
                    {
                        if (!manager.ignoreMissing)
                        {
                            Debug.LogError(currentGroup.lineName + " contains an empty clip!");
                        }
                        return string.Empty;
                    }
                    theLine = currentGroup.clips[0].dialogue;
                    sources[0].clip = Resources.Load(currentGroup.clips[0].clip) as AudioClip;
                    currentGroup.currentClip = 0;
                }

                // order
                AudioManager.Instance.actorNames[actorName].SetOrder(currentGroup.lastPlayed, currentGroup.orderedPlay, currentGroup);
            }

            if (randomPitch)
            {
                sources[0].pitch = RandomPitch();
            }
            else
            {
                sources[0].pitch = pitch;
            }
            if (useDelay)
            {
                // Scheduling uses the audio DSP clock: the start time is the current dspTime plus
                // a random delay drawn from [minDelay, maxDelay].
                double delayTime = AudioSettings.dspTime + UnityEngine.Random.Range(minDelay, maxDelay);
                sources[0].PlayScheduled(delayTime);

                if (manager.logEvents)
                {
                    Debug.Log(actorName + "(" + sources[0].clip.name + "): played with delay of " + delayTime + "s");
                }
            }
            else
            {
                sources[0].Play();

                if (manager.logEvents)
                {
                    Debug.Log(actorName + "(" + sources[0].clip.name + "): played");
                }
            }
            // Volume() reads currentType and the current clip, and applies the clip's own factor
            // only while the source plays, so this must come after the clip is chosen and played.
            AdjustVolume();
            return theLine;
        }
        /// <summary>
        /// While the source plays, the result is clip volume × actor volume × bus volume × master
        /// volume, e.g. 0.5 × 0.8 × 1 × 1 = 0.4. When the source is silent, the clip factor is left
        /// out. The bus volume is also cached in busVolume.
        /// </summary>
        public override float Volume()
        {
            busVolume = AudioManager.Instance.busses[Bus].Volume();

            if (sources[0].isPlaying)
            {
                switch (currentType)
                {
                    case groupType.single:
                        return (currentSingle.volume * volume) * busVolume * AudioManager.Instance.MasterVolume;

                    case groupType.group:
                        return (currentGroup.clips[currentGroup.currentClip].volume * volume) * busVolume * AudioManager.Instance.MasterVolume;

                    default:
                        return (volume) * busVolume * AudioManager.Instance.MasterVolume;
                }
            }
            return (volume) * busVolume * AudioManager.Instance.MasterVolume;
        }
        /// <summary>
        /// Writes the order state into this actor's own group at the same position. Play calls it
        /// on whichever actor the manager has registered under actorName, which may be this object
        /// or another one with the same name.
        /// </summary>
        public void SetOrder(int playedLast, int order, LineGroup group)
        {
            groupedLines[group.position].lastPlayed = playedLast;
            groupedLines[group.position].orderedPlay = order;
        }
        /// <summary>
        /// Wraps to 0 when the index reaches the clip count; with 3 clips, 2 becomes 0.
        /// </summary>
        void IncreaseOrder(LineGroup group)
        {
            group.orderedPlay += 1;
            if (group.orderedPlay == group.clips.Count)
            {
                group.orderedPlay = 0;
            }
        }
        /// <summary>
        /// An offset r is drawn from [lowPitch, highPitch] and applied as pitch × 2^r. With the
        /// default bounds of ±0.05 and a pitch of 1, the result lies between about 0.966 and 1.035.
        /// </summary>
        private float RandomPitch()
        {
            float random = UnityEngine.Random.Range(lowPitch, highPitch);
            random = pitch * Mathf.Pow(2.0f, random);
            return random;
        }
        /// <summary>
        /// Draws again until the index differs from lastPlayed. Play calls this only with two or
        /// more clips, so another index always exists. The result is stored as the new lastPlayed.
        /// </summary>
        int PickRandom(LineGroup group)
        {
            int soundPos = UnityEngine.Random.Range(0, group.clips.Count);

            while (soundPos == group.lastPlayed)
            {
                soundPos = UnityEngine.Random.Range(0, group.clips.Count);
            }
            group.lastPlayed = soundPos;

            return soundPos;
        }

        /// <summary>
        /// Left empty, so for an actor Update's under-manager branch only adjusts the sources.
        /// </summary>
        public override void ChangeVolumeUnderManager()
        {
        }

        public override void PitchChanged()
        {
        }

        /// <summary>
        /// Stops listening for scene unloads. Only an actor that is not under the manager is treated
        /// as a one-shot: it leaves the playing list and, once no dialogue for this name is still
        /// playing, sends DialogueEnded to endReceiver.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            SceneManager.sceneUnloaded -= LevelUnloaded;

            if (!underManager)
            {
                AudioManager.Instance.RemoveFromPlaying(this);
                if (endReceiver != null)
                {
                    if (!AudioManager.isDialogueActorPlaying(actorName))
                    {
                        endReceiver.SendMessage("DialogueEnded");
                    }
                }
            }
        }
        /// <summary>
        /// Removes the actor from the manager, then destroys its GameObject at once. A
        /// MissingReferenceException, raised when the object is already destroyed, is caught and
        /// discarded.
        /// </summary>
        public void RemoveFromManager()
        {
            manager.RemoveActor(this);
            try
            {
                if (gameObject != null)
                    DestroyImmediate(gameObject);
            }
            catch (MissingReferenceException e)
            {
                e.ToString();
            }
        }
        /// <summary>
        /// Appends a group-type line with the next position and a default name built from it; the
        /// first line added is Line_0.
        /// </summary>
        public LineGroup AddLine()
        {
            LineGroup m = new LineGroup();
            lines.Add(m);
            m.position = currentPosition;
            currentPosition++;
            m.lineName = "Line_" + m.position;
            return m;
        }
        /// <summary>
        /// file is the path later passed to Resources.Load. For a single line it replaces the clip,
        /// creating the singleLines entry with the line's name on first use. For a group line it
        /// appends a new clip with volume 1 and no dialogue.
        /// </summary>
        public void AddLineFile(LineGroup line, string file)
        {
            switch (line.type)
            {
                case LineGroup.groupType.single:
                    if (!singleLines.ContainsKey(line.position))
                    {
                        singleLines.Add(line.position, new LineSingle());
                        singleLines[line.position].lineName = line.lineName;
                    }
                    singleLines[line.position].clip = file;
                    break;

                case LineGroup.groupType.group:
                    LineSingle li = new LineSingle();
                    li.clip = file;
                    line.clips.Add(li);
                    break;

                default:
                    Debug.LogWarning("No Line Type");
                    break;
            }
        }
        /// <summary>
        /// After a removal, positions above the removed one shift down by one, keeping position
        /// equal to the list index. singleLines follows them; groupedLines is rebuilt by Init.
        /// </summary>
        public void RemoveLine(LineGroup line)
        {
            int pos = line.position;
            lines.Remove(line);
            for (int i = 0; i < lines.Count; i++)
            {
                LineGroup l = lines[i];
                if (l.position > pos)
                {
                    l.position = l.position - 1;
                    lines[l.position] = l;
                }
            }
            singleLines.Remove(pos);
            for (int i = pos + 1; i <= lines.Count; i++)
            {
                SwapSingleLines(i - 1, i);
            }
            // Steps the counter back so AddLine continues from the new end.
            currentPosition--;
        }
        /// <summary>
        /// Swaps a line with the one after it, if there is one, both in lines and in singleLines.
        /// l.position is rewritten last, so the earlier steps still index with its old value.
        /// </summary>
        public void MoveLineDown(LineGroup line)
        {
            LineGroup l = line;

            if (lines.Count > l.position + 1)
            {
                SwapSingleLines(l.position, l.position + 1);
                lines[l.position] = lines[l.position + 1];
                lines[l.position].position = l.position;
                lines[l.position + 1] = l;
                lines[l.position + 1].position = l.position + 1;
            }
        }
        /// <summary>
        /// Mirror of MoveLineDown: swaps the line with the one before it, and a line at position 0
        /// stays where it is.
        /// </summary>
        public void MoveLineUp(LineGroup line)
        {
            LineGroup l = line;
            if (l.position > 0)
            {
                SwapSingleLines(l.position, l.position - 1);
                lines[l.position] = lines[l.position - 1];
                lines[l.position].position = l.position;
                lines[l.position - 1] = l;
                lines[l.position - 1].position = l.position - 1;
            }
        }

        /// <summary>
        /// Swaps the singleLines entries at positions a and b (either may be missing), so they
        /// follow lines that change places.
        /// </summary>
        void SwapSingleLines(int a, int b)
        {
            LineSingle atA, atB;
            bool hasA = singleLines.TryGetValue(a, out atA);
            bool hasB = singleLines.TryGetValue(b, out atB);
            // Both keys are removed before either Add, so neither Add meets a key that is still
            // present.
            singleLines.Remove(a);
            singleLines.Remove(b);
            if (hasA) singleLines.Add(b, atA);
            if (hasB) singleLines.Add(a, atB);
        }

        /// <summary>
        /// Converts a line between the single and group kinds. Single to group wraps the single
        /// clip as the only clip of a new LineGroup in groupedLines. Group to single keeps only the
        /// first clip's path, with volume and dialogue reset to defaults. The type flips even when
        /// no entry exists.
        /// </summary>
        public void SwitchGroupType(LineGroup line)
        {
            switch (line.type)
            {
                case LineGroup.groupType.single:
                    if (singleLines.ContainsKey(line.position))
                    {
                        groupedLines.Add(line.position, new LineGroup());
                        groupedLines[line.position].lineName = line.lineName;
                        groupedLines[line.position].clips.Add(singleLines[line.position]);
                        singleLines.Remove(line.position);
                    }
                    line.type = LineGroup.groupType.group;
                    break;
                case LineGroup.groupType.group:
                    if (groupedLines.ContainsKey(line.position))
                    {
                        singleLines.Add(line.position, new LineSingle());
                        singleLines[line.position].lineName = line.lineName;
                        singleLines[line.position].clip = groupedLines[line.position].clips[0].clip;
                        groupedLines.Remove(line.position);
                    }
                    line.type = LineGroup.groupType.single;
                    break;
                default:
                    Debug.LogWarning("No Line Type");
                    break;
            }
        }
    }
}
