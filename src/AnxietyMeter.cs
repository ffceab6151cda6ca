using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints a face image in five bands to show the current anxiety.
/// </summary>
public class AnxietyMeter : MonoBehaviour
{
    public Color Stage1, Stage2, Stage3, Stage4, Stage5;//stage colors
    public Image Face;//face image

    /// <summary>
    /// The bands are up to 20, 21-40, 41-60, 61-80 and above 80. Negative values fall in Stage1,
    /// and values over 100 fall in Stage5.
    /// </summary>
    public void SetAnxiety(int anxiety)//function for setting anxiety
    {
        //set the color of the face based on anxiety value
        if(anxiety <= 20)
        {
            Face.color = Stage1;
        }else if (anxiety <= 40)
        {
            Face.color = Stage2;
        }
        else if (anxiety <= 60)
        {
            Face.color = Stage3;
        }
        else if (anxiety <= 80)
        {
            Face.color = Stage4;
        }
        else
        {
            Face.color = Stage5;
        }
    }
}
