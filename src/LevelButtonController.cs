/*
 * Sets up one level-select button from its LevelState. CLOSED shows only the lock and disables the
 * Button. OPENED shows the number. Any other state shows the completed sign, three empty sculls
 * and one to three filled ones, plus the medal for PASSED_4. Boss levels hide the number and show
 * their room's poster image.
 */
using UnityEngine;
using UnityEngine.UI;


public class LevelButtonController : MonoBehaviour
{
    public Text levelNum;
    public GameObject completedSign;
    public GameObject lockSign;
    public GameObject scull1;
    public GameObject scull2;
    public GameObject scull3;
    public GameObject emptyScull1;
    public GameObject emptyScull2;
    public GameObject emptyScull3;
    public GameObject medal;
    public RectTransform poster;
    public Image[] posters;
    public bool bossLevel;
	
	public void SetLevelButton(int pNumRoom, int pLevelNum, LevelState __levelState, bool pEliminatorLevel = false)
    {
        if (__levelState == LevelState.CLOSED)
        {
            levelNum.enabled = false;
            completedSign.SetActive(false);
            lockSign.SetActive(true);
            scull1.SetActive(false);
            scull2.SetActive(false);
            scull3.SetActive(false);
            emptyScull1.SetActive(false);
            emptyScull2.SetActive(false);
            emptyScull3.SetActive(false);
            medal.SetActive(false);
            GetComponent<Button>().enabled = false;
        }
        else if (__levelState == LevelState.OPENED)
        {
            levelNum.enabled = true;
            // Label example: room 2, level 7 gives "2-7", while an eliminator level shows just
            // "7".
            levelNum.text = pNumRoom + "-" + pLevelNum;
            if (pEliminatorLevel)
            {
                levelNum.text = pLevelNum.ToString();
            }
            completedSign.SetActive(false);
            lockSign.SetActive(false);
            scull1.SetActive(false);
            scull2.SetActive(false);
            scull3.SetActive(false);
            emptyScull1.SetActive(false);
            emptyScull2.SetActive(false);
            emptyScull3.SetActive(false);
            medal.SetActive(false);
            GetComponent<Button>().enabled = true;
            if (bossLevel)
            {
                poster.gameObject.SetActive(true);
                Vector2 posterPosition = poster.anchoredPosition;
                // The shift is relative to the poster's current position, so each OPENED call
                // moves it down another 22 units.
                posterPosition.y -= 22;
                poster.anchoredPosition = posterPosition;
            }
        }
        else
        {
            levelNum.enabled = true;
            levelNum.text = pNumRoom + "-" + pLevelNum;
            if (pEliminatorLevel)
            {
                levelNum.text = pLevelNum.ToString();
            }
            completedSign.SetActive(true);
            lockSign.SetActive(false);
            emptyScull1.SetActive(true);
            emptyScull2.SetActive(true);
            emptyScull3.SetActive(true);

            // Filled sculls and the medal are cleared first, so each state below switches on only
            // its own. scull1 is on for every passed state.
            scull1.SetActive(false);
            scull2.SetActive(false);
            scull3.SetActive(false);
            medal.SetActive(false);

            GetComponent<Button>().enabled = true;
            scull1.SetActive(true);
            // A passed state other than PASSED_2, PASSED_3 or PASSED_4 keeps only scull1.
            if (__levelState == LevelState.PASSED_2)
            {
                scull2.SetActive(true);
             
            }
            else if (__levelState == LevelState.PASSED_3)
            {
                scull2.SetActive(true);
                scull3.SetActive(true);
                
            }
            else if (__levelState == LevelState.PASSED_4)
            {
                scull2.SetActive(true);
                scull3.SetActive(true);
                medal.SetActive(true);
            }
            if (bossLevel)
            {
                poster.gameObject.SetActive(true);
            }

        }		

        // Runs after any state, so a closed boss level also hides its number. posters is indexed
        // from a 1-based room number.
        if(bossLevel)
        {
            levelNum.enabled = false;
            posters[pNumRoom - 1].enabled = true;
        }
	}
}
