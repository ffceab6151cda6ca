using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Copied from GlobalVars in Awake; anything but Easy gives the harder descriptions and hints.
    /// </summary>
    public GlobalVars.Difficulty difficulty;//current lvl of difficulty of game "Persons" generate more messy

    //the below is being used with Anxiety
    public int Anxiety;//current anxiety level
    /// <summary>
    /// Cleared while a pick resolves or the game is lost, and set again after a wrong pick that
    /// does not end the game.
    /// </summary>
    public bool canClick;//is click actually enabled?
    //and above are being used with anxiety

    public Transform[] peopleLocations;//next locations
    public GameObject person;//person prefab
    public List<Person> people = new List<Person>();//list of persons
    /// <summary>
    /// Keys are the four trait indexes joined as digits, used to keep every person in the lineup
    /// distinct.
    /// </summary>
    public List<string> usedPeople = new List<string>();//used persons

    //messages
    public Message[] HairColorM;
    public Message[] HairTypeM;
    public Message[] DressTypeM;
    public Message[] SexM;

    //used to store state of hint mssages
    public bool[] hinted = new bool[4];

    public Text messageText;//next messages
    public AnxietyMeter meter;//reference to meter
    public Image fade;//means of fading out
    public Image whiteFade;//fade in
    public Text endText;//ending information

    public Animator cameraAni;//camera animator for Axiety Mode
    public Animator hand;//hand reference

    //parameter for accepted persons
    public string HairColor = "Blonde";
    public string HairType = "Short";
    public string DressType = "A Mustache";
    public string Sex = "Female";

    //fade multiplier
    public float fadeMult = 0.4f;

    private float Timer;//timer for fade
    private Coroutine fadingIn;//the fade in, stopped when a fade out starts

    public string NextLevel;//next level

    [System.Serializable]
    public class Message
    {
        public string message;
        public bool exclusive;
    }

    private void Awake()
    {
        //set our reference
        difficulty = GlobalVars.difficulty;

        //get our random persons
        int hairColor = Random.Range(0, System.Enum.GetNames(typeof(Person.HairColor)).Length);
        int hairType = Random.Range(0, System.Enum.GetNames(typeof(Person.HairType)).Length);
        int dressType = Random.Range(0, System.Enum.GetNames(typeof(Person.DressType)).Length);
        int sex = Random.Range(0, System.Enum.GetNames(typeof(Person.Sex)).Length);

        //init our string
        string s = hairColor.ToString() + hairType.ToString() + dressType.ToString() + sex.ToString();

        // The loop retries until it finds an unused combination, so there must be more trait
        // combinations than locations or it never ends.
        for (int i = 0; i < peopleLocations.Length; i++)
        {
            do
            {
                //get our random persons
                hairColor = Random.Range(0, System.Enum.GetNames(typeof(Person.HairColor)).Length);
                hairType = Random.Range(0, System.Enum.GetNames(typeof(Person.HairType)).Length);
                dressType = Random.Range(0, System.Enum.GetNames(typeof(Person.DressType)).Length);
                sex = Random.Range(0, System.Enum.GetNames(typeof(Person.Sex)).Length);

                //init our string
                s = hairColor.ToString() + hairType.ToString() + dressType.ToString() + sex.ToString();
            } while (usedPeople.Contains(s));

            usedPeople.Add(s);

            //instantiate the persons
            GameObject g = Instantiate(person);
            Person p = g.GetComponent<Person>();

            //set our parameters
            p.hairColor = (Person.HairColor)hairColor;
            p.hairType = (Person.HairType)hairType;
            p.dressType = (Person.DressType)dressType;
            p.sex = (Person.Sex)sex;

            //set the manager
            p.manager = this;

            //and add to the list
            people.Add(p);
        }

        //get a random person
        int rn = Random.Range(0, people.Count);

        //set this person as the accepted person
        people[rn].isPerson = true;

        //are we on a hard difficulty?
        bool hard = false;
        // Difficulty decides the wording of the trait names given to the hints.
        if(difficulty != GlobalVars.Difficulty.Easy)
        {
            hard = true;
        }

        //get the person's feature
        HairColor = people[rn].hairColorS(hard);
        HairType = people[rn].hairTypeS(hard);
        DressType = people[rn].dressTypeS(hard);
        Sex = people[rn].sexS(hard);

        //shuffle our people
        for (int i = 0; i < people.Count; i++)
        {
            Person temp = people[i];

            // Swaps with a random index at or after i (Fisher-Yates), so the target is not always
            // where it was created.
            int rnd = Random.Range(i, people.Count);

            people[i] = people[rnd];
            people[rnd] = temp;
        }

        //sift through each of the people
        for (int i = 0; i < people.Count; i++)
        {
            Person p = people[i];

            // Needs at least as many peopleLocations as people; indexes match after the shuffle.
            p.gameObject.transform.position = peopleLocations[i].position;

            p.Init();
        }

        //set our clickables to true
        canClick = true;

        //and start our first message
        messageText.text = NewMessage();
    }

    /// <summary>
    /// Rush mode adds a timed anxiety rise alongside the same fade-in used by every mode.
    /// </summary>
    private void Start()
    {
        //if we are in anxiety rush mode
        if (difficulty == GlobalVars.Difficulty.AxietyRush)
            //start our corroutine
            StartCoroutine(AnxietyRising());

        fadingIn = StartCoroutine(FadeIn());
    }

    public void Correct()
    {
        //start our corountine
        StartCoroutine(CorrectMove());
    }

    public IEnumerator CorrectMove()
    {
        //players shouldn't be able to press buttons
        canClick = false;

        //play our animation
        hand.Play("Wave");

        //wait until done
        yield return new WaitForSeconds(1f);

        //show our win message and start our fade out
        messageText.text = "You Win";

        // Loading the next level waits until FadeOut reaches full white.
        StartCoroutine(FadeOut());
    }

    public void Incorrect()
    {
        //set our axiety
        StartCoroutine(IncorrectMove());
    }

    public IEnumerator IncorrectMove()
    {
        //players shouldn't be able to press buttons
        canClick = false;

        //play our animation
        hand.Play("Wave");

        // Anxiety changes only after the wave animation, so the meter updates once the pick has
        // been shown.
        yield return new WaitForSeconds(1f);

        //set our anxiety
        Anxiety += 20;
        // Each wrong pick adds 20, so from 0 the fifth miss reaches 100 and ends the game.
        meter.SetAnxiety(Anxiety);
        if (Anxiety >= 100)
        {
            //start our end coroutine, unless the Rush rise reached 100 during the wave and started it
            if (Anxiety - 20 < 100)
                StartCoroutine(Loss());
        }
        else
        {
            //get our new Message
            messageText.text = NewMessage();

            //set click to true
            canClick = true;
        }
    }

    public string NewMessage()
    {
        //get our random index
        int rand = Random.Range(0, hinted.Length);

        int hintsGiven = 0;

        //sift through our array
        for(int i = 0; i < hinted.Length; i++)
        {
            //if our value is true add one 
            if (hinted[i])
                hintsGiven++;
        }

        //if hintsGiven is equal to our length then
        if (hintsGiven == hinted.Length)
            //there is not more messages return empty
            return string.Empty;

        //or else we can grab a different message
        while (hinted[rand])
        {
            //get our next element just below our current element
            rand++;

            //if this is our length already we need to loop it
            if (rand == hinted.Length)
                rand = 0;
        }

        //set the spot to true
        hinted[rand] = true;

        //determine if our hints should be normal or hard
        bool hard = false;
        if(difficulty != GlobalVars.Difficulty.Easy)
        {
            hard = true;
        }

        // The index picks the trait: 0 hair colour, 1 hair type, 2 dress, 3 sex. Random.Range with
        // int bounds excludes the max, so Range(0, 1) is always 0.
        switch (rand)
        {
            case 0://hair color
                // Range(1, 3) picks message 1 or 2, so HairColorM needs at least three entries.
                if (hard)
                    //return the complicated sentence
                    return string.Format(HairColorM[Random.Range(1, 3)].message, HairColor);
                else
                    //return a simple sentence
                    return string.Format(HairColorM[Random.Range(0, 1)].message, HairColor);
            case 1://hair type
                if (hard)
                    //return the complicated sentence
                    return string.Format(HairTypeM[Random.Range(1, 3)].message, HairType);
                else
                    //return a simple sentence
                    return string.Format(HairTypeM[Random.Range(0, 1)].message, HairType);
            case 2://dress type
                if (hard)
                    //return the complicated sentence
                    return string.Format(DressTypeM[Random.Range(1, 2)].message, DressType);
                else
                    //return a simple sentence
                    return string.Format(DressTypeM[Random.Range(0, 1)].message, DressType);
            case 3://sex
                if (hard)
                    //return the complicated sentence
                    return string.Format(SexM[Random.Range(1, 2)].message, Sex);
                else
                    //return a simple sentence
                    return string.Format(SexM[Random.Range(0, 1)].message, Sex);
            default:
                return string.Empty;//unknown result
        }
    }

    /// <summary>
    /// The alpha rises by fadeMult per second: at 0.4, each of the two fades takes about 2.5
    /// seconds.
    /// </summary>
    public IEnumerator Loss()
    {
        //players should not be able to press buttons
        canClick = false;

        //play our falling back animation
        cameraAni.Play("FallBack");

        //start fading out
        while(fade.color.a < 1)
        {
            //get our color from the image
            float alpha = fade.color.a;

            //increment up
            alpha += fadeMult * Time.deltaTime;

            //set our new alpha
            fade.color = new Color(0, 0, 0, alpha);

            //wait until next frame
            yield return new WaitForSeconds(0.01f);
        }

        //now show out end message
        while (endText.color.a < 1)
        {
            //get our color from the text
            float alpha = endText.color.a;

            //increment up
            alpha += fadeMult * Time.deltaTime;

            //set our new alpha
            endText.color = new Color(1, 1, 1, alpha);

            //wait until next frame
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// whiteFade must start with alpha above 0 for any fade-in to show.
    /// </summary>
    public IEnumerator FadeIn()
    {
        //start fading in
        while (whiteFade.color.a > 0)
        {
            //get our color from the image
            float alpha = whiteFade.color.a;

            //increment down
            alpha -= fadeMult * Time.deltaTime;

            //set our new alpha
            whiteFade.color = new Color(1, 1, 1, alpha);

            //wait until next frame
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Fades out
    /// </summary>
    /// <returns>Enumerator</returns>
    public IEnumerator FadeOut()
    {
        //stop a fade in still running, or the two would hold the alpha where it is
        StopCoroutine(fadingIn);

        //start fading out
        while (whiteFade.color.a < 1)
        {
            //get our color from the image
            float alpha = whiteFade.color.a;

            //increment up
            alpha += fadeMult * Time.deltaTime;

            //set our new alpha
            whiteFade.color = new Color(1, 1, 1, alpha);

            //wait until next frame
            yield return new WaitForSeconds(0.01f);
        }

        //switch to the next level
        SceneManager.LoadScene(NextLevel);
    }

    /// <summary>
    /// Used to output Anxiety in Rush mode
    /// </summary>
    /// <returns></returns>
    public IEnumerator AnxietyRising()
    {
        //while our anxiety is below the maximum
        while(Anxiety < 100)
        {
            //wait until next step
            yield return new WaitForSeconds(2f);

            //increment our anxiety
            Anxiety++;
            meter.SetAnxiety(Anxiety);
        }

        //if the rise itself hit 100 then calculate the loss (a wrong pick that got there started it already)
        if (Anxiety == 100)
            StartCoroutine(Loss());
    }
}
