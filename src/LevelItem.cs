/*
 * Fills one entry of a level list with its name, score and up to three stars. A click is reported
 * through OnItemSelected with the item itself, so a listener can tell which entry was chosen and
 * toggle its selection frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{
    public Text levelName;
    public Text scoreValue;
    public GameObject[] stars;
    public GameObject selectionFrame;
    
    public event System.Action<LevelItem> OnItemSelected;

    public int levelID;
    
    public void SetLevelItem(int level, int score, int starsValue)
    {
        levelID = level;
        levelName.text = "Level " + level;
        scoreValue.text = score.ToString();

        // The loop always covers three slots, so stars needs at least three entries. For example,
        // a starsValue of 2 shows stars 0 and 1 and hides star 2.
        for(int i = 0; i < 3; i++)
        {
            if(i < starsValue)
            {
                stars[i].SetActive(true);
            }else{
                stars[i].SetActive(false);
            }
        }

        // Each refill leaves the entry unselected.
        SetSelected(false);
    }

    public void OnSelection()
    {
        if(OnItemSelected != null)
        {  
            OnItemSelected(this);
        }
    }

    public void SetSelected(bool b)
    {
        selectionFrame.SetActive(b);
    }
}
