/*
 * Runs the match: Start sets up analytics, picks the first map through MapManager and spawns the
 * AI players, then removes its own object if the running app identifier differs from
 * APP_IDENTIFIER. startGame switches to IN_GAME and prepares every player; an AI death credits the
 * last hitter and, once no AI is left, ends the game as a win, while continueClicked moves to the
 * next map, resets the human player, respawns the AIs and asks AdManager for an interstitial. It
 * also supplies spawn points and AI targets, using the active map's shuffled position list and a
 * 3-unit distance test against every player.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GameManager : MonoBehaviour {

    public GameStates gameState;

    public MyPlayer myPlayer;

    public GameObject playerPrefab;

    public string APP_IDENTIFIER;

    private int AI_PLAYER_COUNT = 10;
    private List<Player> aiPlayerList = new List<Player>(); //list of ai players

    public static GameManager instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GameAnalyticsSDK.GameAnalytics.Initialize();
        gameState = GameStates.MAIN_MENU;
        // The map must be active before spawning, because getRandomPosition reads the active map's
        // spawn points.
        MapManager.instance.init();
        initAllAIPlayers();
        if (Application.identifier != APP_IDENTIFIER)
        {
            Destroy(this.gameObject);
        }
    }


    //when start game button clicked and been entered to the game
    public void startGame()
    {
        gameState = GameStates.IN_GAME;
        foreach (Player player in aiPlayerList)
        {
            player.prepareForGame();
        }
        myPlayer.prepareForGame();
        UIManager.instance.setInGameKillCount(0);
        myPlayer.isStarted = true;
    }

    //when the player dies
    public void gameOver(bool killedAll)
    {
        gameState = GameStates.MAIN_MENU;
        //calculate this players rank and call for game over screen to present it.
        List<Player> playerRankingList = new List<Player>();
        playerRankingList.AddRange(aiPlayerList);
        playerRankingList.Add(myPlayer);
        // Players are ordered by kill count, highest first, and myRank starts as the human's
        // one-based index in that order.
        List<Player> sortedRank = playerRankingList.OrderByDescending(x => x.getKillCount()).ToList();
        int myRank = sortedRank.IndexOf(myPlayer) + 1;

        if(myRank == 1 && aiPlayerList.Count != 0){
            myRank = 2;
        }
        else{
            myRank = aiPlayerList.Count + 1;
        }

        UIManager.instance.gameOver(myRank,killedAll);
    }

    public void continueClicked(){
        myPlayer.isStarted = false;
        MapManager.instance.activateNextMap();
        myPlayer.resetPosition(getRandomPosition(true));
        initAllAIPlayers();
        AdManager.instance.showAd();
    }

    private void initAllAIPlayers()
    {
        // Old AIs are destroyed and the list cleared before spawning, so distance checks for the
        // new AIs ignore the previous set.
        foreach (Player player in aiPlayerList)
        {
            Destroy(player.gameObject);
        }
        aiPlayerList.Clear();
        for (int i = 0; i < AI_PLAYER_COUNT; i++)
        {
            GameObject newPlayer = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            newPlayer.SetActive(true);
            Player aiPlayer = newPlayer.GetComponent<Player>();
            // Each AI joins the list only after its position is chosen, so later spawns keep more
            // than 3 units from earlier ones and from the human.
            newPlayer.transform.position = getRandomPosition(true);
            aiPlayer.init();
            aiPlayerList.Add(aiPlayer);
        }
    }

    /// <summary>
    /// With checkForDistance, walks the shuffled spawn points and returns the first one more than 3
    /// units from every player; if none qualifies it draws random points with x from -5 to 13 and z
    /// from -19 to 6 until one is clear. Without it, returns the first shuffled spawn point. Height
    /// is 1.8 on every path.
    /// </summary>
    private Vector3 getRandomPosition(bool checkForDistance){
        float minX = -5;
        float maxX = 13;

        float minZ = -19;
        float maxZ = 6;

        //get all map positions
        //loop all
        // if not close to others then pick that
        List<Vector3> allPosList = MapManager.instance.getActiveMapPositionList();
        if(checkForDistance){
            foreach(Vector3 pos in allPosList){
                if(!isCloseToAPlayer(pos)){
                    return new Vector3(pos.x,1.8f,pos.z);
                }
            }
        }else{
            return new Vector3(allPosList[0].x,1.8f,allPosList[0].z);
        }

        Vector3 posi = new Vector3(Random.Range(minX, maxX),1.8f, Random.Range(minZ, maxZ));
        while (checkForDistance && isCloseToAPlayer(posi))
        {
            posi = new Vector3(Random.Range(minX, maxX), 1.8f, Random.Range(minZ, maxZ));
        }
        return posi;
    }

    private bool isCloseToAPlayer(Vector3 pos)
    {
        foreach (Player player in aiPlayerList)
        {
            // A distance of exactly 3 counts as close.
            if (Vector3.Distance(player.transform.position, pos) <= 3f)
            {
                return true;
            }
        }

        if (Vector3.Distance(myPlayer.transform.position, pos) <= 3f)
        {
            return true;
        }
        return false;
    }

    //our target for the ai
    public Player getATargetForAI(Player forWho)
    {
        // Integer range 1 to 10, so values 1 to 4 give a 40% chance of trying the human first;
        // with exactly three AIs left that attempt is made every time.
        int random = Random.Range(1, 11);
        if (random <= 4 || aiPlayerList.Count == 3)
        { //%40 de direk hedefimize saldıralım                                         
            Vector3 dirToTarget = (myPlayer.transform.position - forWho.transform.position).normalized;
            if (forWho.isDirectionSuitableForAI(dirToTarget, 3))
            {
                return myPlayer;
            }
        }

        //löp through ai players
        List<Player> list = new List<Player>();
        list.AddRange(aiPlayerList);
        list.Remove(forWho);
        // Sorting by fresh GUIDs shuffles the list so AIs do not all favour the same target.
        list = list.OrderBy(a => System.Guid.NewGuid()).ToList(); //upttse a == random order
        // The first AI whose direction passes isDirectionSuitableForAI is chosen; if none passes,
        // null is returned.
        foreach (Player p in list)
        {
            Vector3 dirToTarget = (p.transform.position - forWho.transform.position).normalized;
            if (forWho.isDirectionSuitableForAI(dirToTarget, 3))
            {
                return p;
            }
        }

        //else go towards the map center i mean go any random pos
        return null;
    }

    public Vector3 getATargetPosForAI(Player forWho)
    {
        // Tries up to 21 random spawn points, i from 20 down to 0, before returning one without
        // the direction check.
        for (int i = 20; i >= 0; i--)
        {
            Vector3 posi = getRandomPosition(false);
            Vector3 dirToTarget = (posi - forWho.transform.position).normalized;
            if (forWho.isDirectionSuitableForAI(dirToTarget, 3))
            {
                return posi;
            }
        }
        return getRandomPosition(false);
    }

    public void anAIDied(Player aiPlayer)
    {
        // Kill credit goes to whichever player hit this AI last, if any.
        if(aiPlayer.lastBeenHitBy != null)
        aiPlayer.lastBeenHitBy.incrementKillCount();
        // Removing before the count check lets the last AI death trigger gameOver(true).
        aiPlayerList.Remove(aiPlayer);
        Destroy(aiPlayer.gameObject);
        if(aiPlayerList.Count == 0){ //player won
           gameOver(true);
        }
    }
}
