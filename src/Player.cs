/*
 * Drives one ball in the arena. Update picks a target, which is either a random position or a
 * rival, and steers toward it at a capped turn rate; FixedUpdate pushes the ball with a constant
 * force. On contact, the player marks the other one (lastBeenHitBy, canDropTimer, layer) and takes
 * an impulse along the other's heading, scaled by their size difference. init must run before
 * prepareForGame, which releases the kinematic body; freeze stops it again. Kills grow the player,
 * and for the local player they also add score.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Maximum turn in degrees per second, which is about 10.8 degrees per frame at 60 frames per
    /// second.
    /// </summary>
    protected float TurnRate = 650f;
    protected float ForwardAngle;
    protected float TargetForward;

    public bool engagedToAPlayer;
    public Player targetPlayer;
    public Vector3 targetPos;
    /// <summary>
    /// Seconds since the last collision or retarget. Reaching max_time_for_no_hit forces a rival as
    /// the next target.
    /// </summary>
    private float timerForNoHit = 0;
    private float max_time_for_no_hit = 5f;

    protected float startMass = 10;
    public Vector3 direction = Vector3.right;
    protected float moveForce = 57.5f;
    protected float dragMultiplier = 5.4f;
    protected float dragPowerMultiplier = 0.35f;
    protected float hitPower = 42;
    private bool canDropToCircle;
    /// <summary>
    /// Set to 2 by whoever hits this player. While it is positive the player stays on layer 9, and
    /// Update moves it back to layer 0 once it runs out.
    /// </summary>
    [HideInInspector]
    public float canDropTimer;
    public Player lastBeenHitBy;
    protected float speed = 5;
    protected float score;
    protected int killCount;

    public bool isMyPlayer;
    public Text scoreText;
    public ParticleSystem _particleSystem;
    public TextMeshPro nameText;
    public Rigidbody _rigidbody;
    public LayerMask boslukLayerMask;
    public float playerSize;
    public Renderer _renderer;
    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _renderer = GetComponent<Renderer>();
    }
    /// <summary>
    /// Uses materials 0 to 4, so the renderer needs at least five. The body stays kinematic until
    /// prepareForGame. Only non-local players get a random speed, heading and name.
    /// </summary>
    public void init(){
        Color c = ColorManager.instance.getRandomColor();
        _renderer.materials[0].SetColor("_Color",c);
        _renderer.materials[1].SetColor("_Color",c);
        _renderer.materials[2].SetColor("_Color",Color.black);
        _renderer.materials[3].SetColor("_Color",Color.red);
        _renderer.materials[4].SetColor("_Color",Color.red);

        _rigidbody.velocity = Vector3.zero;
        _rigidbody.isKinematic = true;

        if(!isMyPlayer){
            speed = Random.Range(5f,6f);
            transform.eulerAngles = new Vector3(0,Random.Range(0,360),0);
            nameText.text = NameManager.instance.getRandomName(false);
            nameText.transform.localEulerAngles = new Vector3(0,-transform.eulerAngles.y,0);
        }
        updateDrag();
        transform.localScale = new Vector3(0.5f,0.5f,0.5f);
        playerSize = 0.5f;
    }
    void Update()
    {
        // Skips the frame only when the state is not IN_GAME and the local player has not started;
        // either condition alone keeps this running.
        if(GameManager.instance.gameState != GameStates.IN_GAME && !GameManager.instance.myPlayer.isStarted){
            return;
        }
        if(canDropTimer > 0){
            canDropTimer -= Time.deltaTime;
            if(canDropTimer <= 0){
                gameObject.layer = 0;
            }
        }
        
        // Anything on boslukLayerMask within one unit ahead triggers a new pick with the normal
        // odds.
        if(!isDirectionSuitableForAI(direction,1)){
            reArrangeTarget(false);
        }
        // Arriving within 0.1 on both x and z of the target position forces a rival pick.
        if(!engagedToAPlayer){
            if(Mathf.Abs(transform.position.x-targetPos.x)<=0.1f){
                if(Mathf.Abs(transform.position.z-targetPos.z)<=0.1f){
                    reArrangeTarget(false, true);
                }
            }
        }

        // A rival is chased at its current position every frame. With no rival and no engagement,
        // the fixed position is used; otherwise the last direction is kept.
        if(targetPlayer != null){
            direction = (targetPlayer.transform.position-transform.position).normalized;
        }else if(!engagedToAPlayer){
            direction = (targetPos-transform.position).normalized;
        }

        SetRotation(direction);

        nameText.transform.localEulerAngles = new Vector3(0,-transform.eulerAngles.y,0);

        timerForNoHit += Time.deltaTime;

        // At y 0.1 or below, plays the burst 3 units up and reports this player to
        // GameManager.anAIDied. It also resets the scale, but not playerSize.
        if(transform.position.y <= 0.1f){
            _particleSystem.gameObject.transform.position = new Vector3(transform.position.x,3,transform.position.z);
            _particleSystem.Play();
            GameManager.instance.anAIDied(this);
            transform.localScale = new Vector3(0.5f,0.5f,0.5f);
        }

        if(timerForNoHit >= max_time_for_no_hit){
            reArrangeTarget(false, true);
        }
    }

    void FixedUpdate(){
        if(GameManager.instance.gameState != GameStates.IN_GAME && !GameManager.instance.myPlayer.isStarted){
            return;
        }
        _rigidbody.AddForce(direction.normalized * moveForce);

        // Below a map-dependent height (1.4 on map 0, 1.72 on map 1, otherwise 1.6), an extra
        // downward force of 80 speeds the fall toward the 0.1 check in Update.
        float pushDownHeight = 1.6f;
        if(MapManager.instance.activeMapIndex == 0){
            pushDownHeight = 1.4f;
        }else if(MapManager.instance.activeMapIndex == 1){
            pushDownHeight = 1.72f;
        }
        if(transform.position.y <= pushDownHeight)
            _rigidbody.AddForce(Vector3.down * 80);
    }
    /// <summary>
    /// Rolls 1 to 10: at 7 or more (4 or more after a hit) it goes to a position, otherwise a
    /// rival; goPlayerForSure always picks a rival. Falls back to a position when no rival is
    /// returned.
    /// </summary>
    private void reArrangeTarget(bool preferPosition, bool goPlayerForSure = false){
        // Any retarget restarts the no-hit clock. Example: after a hit the threshold is 4, so
        // rolls 4 to 10 pick a position and rolls 1 to 3 pick a rival.
        timerForNoHit = 0f;
        int roll = Random.Range(1,11);
        int goPositionThreshold = 7;

        if(preferPosition){
            goPositionThreshold = 4;
        }
        if(roll >= goPositionThreshold && !goPlayerForSure){
            max_time_for_no_hit = 6f;
            targetPos = GameManager.instance.getATargetPosForAI(this);
            engagedToAPlayer = false;
            targetPlayer = null;
        }else{
            targetPlayer = GameManager.instance.getATargetForAI(this);
            if(targetPlayer == null){
                max_time_for_no_hit = 6f;
                targetPos = GameManager.instance.getATargetPosForAI(this);
                engagedToAPlayer = false;
                targetPlayer = null;
            }else{
                max_time_for_no_hit = 5f;
                engagedToAPlayer = true;
            }
        }
    }
    /// <summary>
    /// Mass follows drag, so 5.4 / 5 gives 1.08.
    /// </summary>
    public void updateDrag(){
        _rigidbody.drag = dragMultiplier;
        _rigidbody.mass = _rigidbody.drag/5f;
    }

    /// <summary>
    /// Resets to size 0.5 with zero kills and score, then lets physics move the body.
    /// </summary>
    public void prepareForGame(){
        transform.localScale = new Vector3(0.5f,0.5f,0.5f);
        playerSize = 0.5f;
        if(!isMyPlayer){
            killCount = Random.Range(1,3);
            killCount = 0;
            score = 0;
        }else{
            killCount = 0;
            score = 0;
            updateScoreText();
        }
        _rigidbody.isKinematic = false;
    }
    public void freeze(){
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.isKinematic = true;
    }
    protected void SetRotation(Vector3 direction)
    {
        TargetForward = (Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg);  // Forward Angle where our character needs to point  
        if (ForwardAngle != mod(TargetForward, 360f)) // Makes sure not to process if we are not rotating
        {
            float DeltaAngle = Mathf.DeltaAngle(ForwardAngle, TargetForward);     // DeltaAngle tells us the amount of rotation we need to clamp our RotationSpeed between + and -
            float AngleValueToAdd = Mathf.Min(Mathf.Abs(DeltaAngle), TurnRate * Time.deltaTime) * Mathf.Sign(DeltaAngle);   // Makes sure we do not exceed the final angle, if something walks by too fast between frames.
            ForwardAngle += AngleValueToAdd;
            ForwardAngle = mod(ForwardAngle, 360f);
        }
        transform.eulerAngles = new Vector3(0, ForwardAngle, 0);

    }
    /// <summary>
    /// Floored modulo that stays in [0, b) for negative inputs, unlike %. For example, mod(-90,
    /// 360) = -90 - 360 * floor(-0.25) = 270, which matches ForwardAngle's range against Atan2's
    /// (-180, 180].
    /// </summary>
    float mod(float a, float b)
    {
        return a - (b * Mathf.Floor(a / b));
    }

    public void setColor(Color c){
        _renderer.materials[0].SetColor("_Color",c);
        _renderer.materials[1].SetColor("_Color",c);
    }
    /// <summary>
    /// A non-Player contact leaves otherDirection at zero, so there is no impulse, but the player
    /// still retargets with the position-favoring odds.
    /// </summary>
    virtual public void OnCollisionEnter(Collision collision) {
        timerForNoHit = 0f;

        Vector3 otherDirection = Vector3.zero;
        Player p = collision.gameObject.GetComponent<Player>();
        float sizeOfOtherPlayer = 0.5f;
        if(p!=null){
            p.lastBeenHitBy = this;
            p.canDropTimer = 2f;
            p.gameObject.layer = 9;
            otherDirection = p.direction;
            sizeOfOtherPlayer = p.playerSize;
        }
        float powerToAdd = GetRelativeSize(sizeOfOtherPlayer,playerSize);
        _rigidbody.AddForce(otherDirection*hitPower*powerToAdd,ForceMode.Impulse);
        reArrangeTarget(true);
    }

    /// <summary>
    /// Returns 1 when the sizes are within 0.1; otherwise it returns 1 plus opponent size minus own
    /// size. For example, opponent 0.72 against own 0.5 gives 1.22, and own 0.72 against opponent
    /// 0.5 gives 0.78.
    /// </summary>
    protected float GetRelativeSize(float opponentSize, float mySize)
    {
        if(Mathf.Abs(opponentSize-mySize)<0.1f){
            return 1;
        }
        if(opponentSize>mySize){
            return 1f+(opponentSize-mySize);
        }else if(mySize>opponentSize){
            return 1f-(mySize-opponentSize);
        }
        return 1;
    }

    /// <summary>
    /// Every kill grows the player, but only the local player gains 10 score and updates the kill
    /// and score UI.
    /// </summary>
    public void incrementKillCount(){
        killCount ++;
        if(isMyPlayer){
            score += 10;
            UIManager.instance.setInGameKillCount(killCount);
            updateScoreText();
        }
        IncreaseSize();
    }
    private void IncreaseSize(){
        // Each kill multiplies the scale by 1.2, giving 0.5, then 0.6, then 0.72. playerSize reads
        // x because the scale stays uniform.
        transform.localScale = transform.localScale * 1.2f;
        playerSize = transform.localScale.x;
    }

    public int getKillCount(){
        return killCount;
    }

    public int getScore(){
        return Mathf.FloorToInt(score);
    }

    public bool isDirectionSuitableForAI(Vector3 direction, float distance){
        if(Physics.Raycast(transform.position, direction , distance, boslukLayerMask))
        {
            return false;
        }
        return true;
    }

    protected void updateScoreText(){
        // The "#.0" format shows one decimal, so a score of 20 reads "20.0".
        scoreText.text = score.ToString("#.0");
    }
}
