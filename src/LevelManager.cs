/*
 * Keeps persistent level and XP progress in PlayerPrefs and shows it on UI bars: collectXp adds
 * XP, carries over as many levels as the gain covers, reports a level-up to GameAnalytics and
 * redraws through updateProgressBar. Each level needs 50 + 100 × level XP, and a second bar tracks
 * total XP against the sum for levels 1 to 10.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class LevelManager : MonoBehaviour
{
    public GameObject levelBarContainer;
    public Image levelProgressBar;
    public Text levelText;
    public Text ratioText;


    public GameObject level10ProgressBarContainer;
    public Image level10ProgressBar;

    public static LevelManager instance;

    /// <summary>
    /// Each property reads or writes PlayerPrefs on every access, so values survive restarts.
    /// </summary>
    public int LEVEL {
        get { return PlayerPrefs.GetInt ("LEVEL", 1); }
        set { PlayerPrefs.SetInt ("LEVEL", value); }
    }

    public int CURRENT_XP {
        get { return PlayerPrefs.GetInt ("CURRENT_XP", 0); }
        set { PlayerPrefs.SetInt ("CURRENT_XP", value); }
    }

    public int WHOLE_XP {
        get { return PlayerPrefs.GetInt ("WHOLE_XP", 0); }
        set { PlayerPrefs.SetInt ("WHOLE_XP", value); }
    }

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        updateProgressBar();
    }

    private void updateProgressBar()
    {
        // From level 10 both bar containers are hidden, though the text and fills below are still
        // updated.
        if(LEVEL >= 10){
            level10ProgressBarContainer.SetActive(false);
            levelBarContainer.SetActive(false);
        }
        levelText.text = "Level " + LEVEL;
        levelProgressBar.fillAmount = CURRENT_XP * 1f / getRequiredExp();
        ratioText.text = CURRENT_XP + " / " + getRequiredExp();

        level10ProgressBar.fillAmount = WHOLE_XP * 1f / getTotalRequiredXp();

        Debug.Log(" $$$ getTotalRequiredXp() : " + getTotalRequiredXp());

    }

    public void collectXp(int xpAmount)
    {
        WHOLE_XP += xpAmount;
        CURRENT_XP += xpAmount;
        bool leveledUp = false;
        // Loops so one large gain can cross several levels, e.g. at level 1 with 100 XP, gaining
        // 300 gives 400, then 250 at level 2, then 0 at level 3; one design event reports level 3.
        while (CURRENT_XP >= getRequiredExp())
        {
            CURRENT_XP -= getRequiredExp();
            LEVEL++;
            leveledUp = true;
        }
        if(leveledUp){
            GameAnalytics.NewDesignEvent("MyMetaData:LevelUppedTo_" + LEVEL, 1f);
        }
        updateProgressBar();
    }

    private int getRequiredExp()
    {
        return getRequiredExp(LEVEL);
    }

    private int getRequiredExp(int forLevel)
    {
        return 50 + 100 * forLevel;
    }

    /// <summary>
    /// Sums 150 + 250 + ... + 1050, which gives 6000.
    /// </summary>
    private int getTotalRequiredXp()
    {
        int total = 0;
        for (int i = 1; i <= 10; i++)
        {
            total += getRequiredExp(i);
        }
        return total;
    }

}
