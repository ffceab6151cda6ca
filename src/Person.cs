/*
 * Builds a character's look from four traits, reports clicks on it to the game manager, and
 * describes its traits in words. Init turns on the male or female root, one hair object coloured
 * with a shared material, and the outfit objects. While the cursor is over the figure, the second
 * material of two renderers switches to an outline shader and switches back when it leaves. A
 * click counts as correct or incorrect depending on isPerson, and a wrong pick also plays a voice
 * sound. The string methods return a trait as text or, when asked, a deliberately different value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Person : MonoBehaviour
{
    public enum HairColor { Blonde, Brunette, Black }

    public enum DressType { Casual, Dress, SemiDress }

    public enum HairType { Long, Short, Medium }

    public enum Sex { Male, Female }

    /// <summary>
    /// Set these before calling Init; they pick which child objects appear and what the string
    /// methods return.
    /// </summary>
    public HairColor hairColor;
    public DressType dressType;
    public HairType hairType;
    public Sex sex;

    /// <summary>
    /// casualF and semiDressF need at least two entries, because Init turns on indices 0 and 1;
    /// dressyF is a single object.
    /// </summary>
    public GameObject female;
    public GameObject longHairF;
    public GameObject mediumHairF;
    public GameObject shortHairF;
    public GameObject[] casualF;
    public GameObject dressyF;
    public GameObject[] semiDressF;

    /// <summary>
    /// casualM, dressyM and semiDressM each need at least two entries, because Init turns on
    /// indices 0 and 1 of whichever one is chosen.
    /// </summary>
    public GameObject male;
    public GameObject longHairM;
    public GameObject mediumHairM;
    public GameObject shortHairM;
    public GameObject[] casualM;
    public GameObject[] dressyM;
    public GameObject[] semiDressM;

    public Material blonde;
    public Material black;
    public Material brunette;

    /// <summary>
    /// Index 1 of each renderer's materials is the one whose shader toggles for the hover outline,
    /// so each renderer needs at least two materials.
    /// </summary>
    public SkinnedMeshRenderer mat;
    public SkinnedMeshRenderer mat2;
    public Material outline;

    /// <summary>
    /// True marks the figure the player should click; it decides between Correct and Incorrect.
    /// </summary>
    public bool isPerson = false;

    /// <summary>
    /// Its canClick flag gates every click.
    /// </summary>
    public GameManager manager;

    /// <summary>
    /// Only ever enables objects and never disables any, so parts turned on by an earlier call stay
    /// active if the traits change and Init runs again.
    /// </summary>
    public void Init()
    {
        if (sex == Sex.Female)
        {
            female.SetActive(true);

            // Each hair object must carry a SkinnedMeshRenderer; GetComponent returns null
            // otherwise, and setting its material throws.
            switch (hairType)
            {
                case HairType.Long:
                    longHairF.SetActive(true);
                    switch (hairColor)
                    {
                        case HairColor.Black:
                            longHairF.GetComponent<SkinnedMeshRenderer>().material = black;
                            break;
                        case HairColor.Blonde:
                            longHairF.GetComponent<SkinnedMeshRenderer>().material = blonde;
                            break;
                        case HairColor.Brunette:
                            longHairF.GetComponent<SkinnedMeshRenderer>().material = brunette;
                            break;
                    }
                    break;
                case HairType.Medium:
                    mediumHairF.SetActive(true);
                    switch (hairColor)
                    {
                        case HairColor.Black:
                            mediumHairF.GetComponent<SkinnedMeshRenderer>().material = black;
                            break;
                        case HairColor.Blonde:
                            mediumHairF.GetComponent<SkinnedMeshRenderer>().material = blonde;
                            break;
                        case HairColor.Brunette:
                            mediumHairF.GetComponent<SkinnedMeshRenderer>().material = brunette;
                            break;
                    }
                    break;
                case HairType.Short:
                    shortHairF.SetActive(true);
                    switch (hairColor)
                    {
                        case HairColor.Black:
                            shortHairF.GetComponent<SkinnedMeshRenderer>().material = black;
                            break;
                        case HairColor.Blonde:
                            shortHairF.GetComponent<SkinnedMeshRenderer>().material = blonde;
                            break;
                        case HairColor.Brunette:
                            shortHairF.GetComponent<SkinnedMeshRenderer>().material = brunette;
                            break;
                    }
                    break;
            }

            // Only Dress uses a single object; the other two outfits switch on a pair.
            switch (dressType)
            {
                case DressType.Casual:
                    casualF[0].SetActive(true);
                    casualF[1].SetActive(true);
                    break;
                case DressType.Dress:
                    dressyF.SetActive(true);
                    break;
                case DressType.SemiDress:
                    semiDressF[0].SetActive(true);
                    semiDressF[1].SetActive(true);
                    break;
            }
        }
        else
        {
            male.SetActive(true);
            switch (hairType)
            {
                case HairType.Long:
                    longHairM.SetActive(true);
                    switch (hairColor)
                    {
                        case HairColor.Black:
                            longHairM.GetComponent<SkinnedMeshRenderer>().material = black;
                            break;
                        case HairColor.Blonde:
                            longHairM.GetComponent<SkinnedMeshRenderer>().material = blonde;
                            break;
                        case HairColor.Brunette:
                            longHairM.GetComponent<SkinnedMeshRenderer>().material = brunette;
                            break;
                    }
                    break;
                case HairType.Medium:
                    mediumHairM.SetActive(true);
                    switch (hairColor)
                    {
                        case HairColor.Black:
                            mediumHairM.GetComponent<SkinnedMeshRenderer>().material = black;
                            break;
                        case HairColor.Blonde:
                            mediumHairM.GetComponent<SkinnedMeshRenderer>().material = blonde;
                            break;
                        case HairColor.Brunette:
                            mediumHairM.GetComponent<SkinnedMeshRenderer>().material = brunette;
                            break;
                    }
                    break;
                case HairType.Short:
                    shortHairM.SetActive(true);
                    switch (hairColor)
                    {
                        case HairColor.Black:
                            shortHairM.GetComponent<SkinnedMeshRenderer>().material = black;
                            break;
                        case HairColor.Blonde:
                            shortHairM.GetComponent<SkinnedMeshRenderer>().material = blonde;
                            break;
                        case HairColor.Brunette:
                            shortHairM.GetComponent<SkinnedMeshRenderer>().material = brunette;
                            break;
                    }
                    break;
            }

            switch (dressType)
            {
                case DressType.Casual:
                    casualM[0].SetActive(true);
                    casualM[1].SetActive(true);
                    break;
                case DressType.Dress:
                    dressyM[0].SetActive(true);
                    dressyM[1].SetActive(true);
                    break;
                case DressType.SemiDress:
                    semiDressM[0].SetActive(true);
                    semiDressM[1].SetActive(true);
                    break;
            }
        }

        // Starts the figure on the plain shader, the same state OnMouseExit restores.
        mat.materials[1].shader = Shader.Find("Standard");
        mat2.materials[1].shader = Shader.Find("Standard");
    }

    /// <summary>
    /// Unity calls this when the figure's collider is clicked; nothing happens while
    /// manager.canClick is false.
    /// </summary>
    private void OnMouseDown()
    {
        if (manager.canClick)
        {
            if (isPerson)
            {
                manager.Correct();
            }
            else
            {
                manager.Incorrect();

                // The voice sound plays only on a wrong pick, chosen by the clicked figure's sex.
                if (sex == Sex.Female)
                {
                    AudioManagement.AudioManager.PlaySoundOnManager("Female");
                }
                else
                {
                    AudioManagement.AudioManager.PlaySoundOnManager("Male");
                }
            }
        }
    }

    /// <summary>
    /// Unity calls this every frame the cursor stays over the collider, so the shader lookup and
    /// assignment repeat each frame.
    /// </summary>
    private void OnMouseOver()
    {
        mat.materials[1].shader = Shader.Find("Outlined/Silhouette Only");
        mat2.materials[1].shader = Shader.Find("Outlined/Silhouette Only");
    }

    /// <summary>
    /// Undoes OnMouseOver by returning both renderers to the Standard shader.
    /// </summary>
    private void OnMouseExit()
    {
        mat.materials[1].shader = Shader.Find("Standard");
        mat2.materials[1].shader = Shader.Find("Standard");
    }

    /// <summary>
    /// With ex false, returns the colour as lowercase text; with ex true, returns one of the other
    /// two colours, never the real one. Random.Range(0, 2) on ints yields 0 or 1, for example Black
    /// with value 1 gives "brunette".
    /// </summary>
    public string hairColorS(bool ex = false)
    {
        if (ex)
        {
            int value = Random.Range(0, 2);
            switch (hairColor)
            {
                case HairColor.Black:
                    return (value == 0) ? "blonde" : "brunette";
                case HairColor.Blonde:
                    return (value == 0) ? "black" : "brunette";
                case HairColor.Brunette:
                    return (value == 0) ? "black" : "blonde";
            }
            
        }
        // Reached when ex is false, or when ex is true but hairColor is outside the three named
        // values.
        switch (hairColor)
        {
            case HairColor.Black:
                return "black";
            case HairColor.Blonde:
                return "blonde";
            case HairColor.Brunette:
                return "brunette";
        }
        // Returned only for a hairColor that matches none of the three cases.
        return string.Empty;
    }

    /// <summary>
    /// Same scheme as hairColorS: Dress is worded "dressy" and SemiDress "semi-dressy". For example
    /// Casual with ex true and value 0 gives "semi-dressy", with value 1 "dressy".
    /// </summary>
    public string dressTypeS(bool ex = false)
    {
        if (ex)
        {
            int value = Random.Range(0, 2);
            switch (dressType)
            {
                case DressType.Casual:
                    return (value == 0) ? "semi-dressy" : "dressy";
                case DressType.Dress:
                    return (value == 0) ? "casual" : "semi-dressy";
                case DressType.SemiDress:
                    return (value == 0) ? "dressy" : "casual";
            }
        }
        switch (dressType)
        {
            case DressType.Casual:
                return "casual";
            case DressType.Dress:
                return "dressy";
            case DressType.SemiDress:
                return "semi-dressy";
        }

        return string.Empty;
    }

    /// <summary>
    /// With only two sexes there is one wrong answer, so ex true returns the opposite without
    /// drawing a random number.
    /// </summary>
    public string sexS(bool ex = false)
    {
        if (ex)
        {
            switch (sex)
            {
                case Sex.Female:
                    return "male";
                case Sex.Male:
                    return "female";
            }
        }
        switch (sex)
        {
            case Sex.Female:
                return "female";
            case Sex.Male:
                return "male";
        }
        return string.Empty;
    }

    /// <summary>
    /// Medium is worded "mid-length". With ex true one of the other two lengths is picked, for
    /// example Short with value 1 gives "long" and with value 0 gives "mid-length".
    /// </summary>
    public string hairTypeS(bool ex = false)
    {
        if (ex)
        {
            int value = Random.Range(0, 2);
            switch (hairType)
            {
                case HairType.Long:
                    return (value == 0) ? "short" : "mid-length";
                case HairType.Medium:
                    return (value == 0) ? "long" : "short";
                case HairType.Short:
                    return (value == 0) ? "mid-length" : "long";
            }
        }
        switch (hairType)
        {
            case HairType.Long:
                return "long";
            case HairType.Medium:
                return "mid-length";
            case HairType.Short:
                return "short";
        }
        // Returned only for a hairType that matches none of the three cases.
        return string.Empty;
    }
}
