/*
 * Switches between the menu, in-game, tutorial and game-over panels, and passes button presses on
 * to the game, level, ad and color managers through their static instances. Start shows the
 * tutorial for two seconds before the game starts. Game over fills in the results, and continue or
 * double XP credits XP and returns to the main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public GameObject mainMenuPanel;
    public GameObject inGamePanel;
    public GameObject tutorialPanel;
    public GameObject gameOverPanel;
    public GameObject rank1Panel;
    public Text rankText;
    public Text killText;
    public Text xpText;
    public Text inGameKillText;
    public Text rank1DescriptionText;
    public Button doubleXpButton;
    /// <summary>
    /// Set in Awake, so the last UIManager to wake is the one used.
    /// </summary>
    public static UIManager instance;
  
    void Awake()
    {
        instance = this;
    }

    public void startClicked(){
        mainMenuPanel.gameObject.SetActive(false);
        inGamePanel.gameObject.SetActive(true);
        tutorialPanel.gameObject.SetActive(true);
        // Invoke finds delayedStart by name, so renaming that method silently breaks the start.
        Invoke("delayedStart",2.0f);
    }

    private void delayedStart(){
        tutorialPanel.gameObject.SetActive(false);
        GameManager.instance.startGame();
    }

    public void gameOver(int rank, bool killedAll){
        tutorialPanel.gameObject.SetActive(false);
        inGamePanel.gameObject.SetActive(false);
        gameOverPanel.gameObject.SetActive(true);
        // Rank 1 also shows the first place panel.
        rankText.text = string.Empty + rank;
        killText.text = string.Empty + (GameManager.instance.myPlayer.getKillCount());
        xpText.text = string.Empty + (GameManager.instance.myPlayer.getScore()) + " !";
        // Double XP can only be pressed when AdManager.isIncentivizedAvailable returns true at
        // game over.
        doubleXpButton.interactable = AdManager.instance.isIncentivizedAvailable();
        if(rank == 1){
            rank1Panel.SetActive(true);
            rank1DescriptionText.text = getRandomRank1Text();
        }else{
            rank1Panel.SetActive(false);

        }
    }
    private string getRandomRank1Text(){
        List<string> texts = new List<string>();
        texts.Add("You are the best Bumper !");
        texts.Add("King is here !");
        texts.Add("Everyone kneel down to you !");
        texts.Add("Everyone kneel down to you !");
        texts.Add("You are the MAN !");
        texts.Add("Noone did this before !");
        // Integer Random.Range excludes the upper bound, so every index from 0 to Count - 1 can be
        // chosen.
        return texts[Random.Range(0,texts.Count)];
    }

    public void setInGameKillCount(int killCount){
        inGameKillText.text = string.Empty + killCount;
    }

    public void continueClicked(){
        tutorialPanel.gameObject.SetActive(false);
        inGamePanel.gameObject.SetActive(false);
        gameOverPanel.gameObject.SetActive(false);
        mainMenuPanel.gameObject.SetActive(true);
        // Credits the local player's floored score as XP before handing control back to
        // GameManager.
        LevelManager.instance.collectXp(GameManager.instance.myPlayer.getScore());
        GameManager.instance.continueClicked();
    }

    public void earnDoubleXp(){
        tutorialPanel.gameObject.SetActive(false);
        inGamePanel.gameObject.SetActive(false);
        gameOverPanel.gameObject.SetActive(false);
        mainMenuPanel.gameObject.SetActive(true);
        // Same as continueClicked but credits double, so a score of 37 becomes 74 XP.
        LevelManager.instance.collectXp(GameManager.instance.myPlayer.getScore()*2);
        GameManager.instance.continueClicked();
    }

    /// <summary>
    /// isNext steps forward through ColorManager's colors, otherwise backward, and recolors only
    /// the first two materials of the local player.
    /// </summary>
    public void colorClicked(bool isNext){
        if(isNext){
            GameManager.instance.myPlayer.setColor(ColorManager.instance.getNextColor());
        }else{
            GameManager.instance.myPlayer.setColor(ColorManager.instance.getPreviousColor());
        }
    }
}
