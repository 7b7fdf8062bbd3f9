/*
 * Human-controlled Player: while the game is IN_GAME, Update turns a mouse drag into a flat
 * movement direction and FixedUpdate pushes the rigidbody along it, adding a downward force below
 * a per-map height. Falling to y 0.1 or lower plays the particle effect and ends the round after a
 * second. LateUpdate keeps the camera 20 units behind on z at its own height, and collisions mark
 * the other player as last hit by this one before pushing back.
 */
using UnityEngine;

public class MyPlayer : Player {


    private Vector3 previousPos;
    private Vector3 currentPos;

    public bool isStarted = false;

    // Start is called before the first frame update
    void Start()
    {
        init();
        isStarted = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.gameState != GameStates.IN_GAME)
        {
            return;
        }
        // Score grows by elapsed seconds while in game.
        score += Time.deltaTime;
        if (isMyPlayer)
        {
            updateScoreText();
        }

        if (Input.GetMouseButtonDown(0))
        {
            // The press point is the fixed anchor; the direction is taken from it to the current
            // pointer for as long as the button is held.
            previousPos = Input.mousePosition;
            if (GameManager.instance.gameState != GameStates.IN_GAME)
            {
                return;
            }
        }
        if (GameManager.instance.gameState == GameStates.IN_GAME)
        {

            if (Input.GetMouseButton(0))
            {
                Vector3 currentPos = Input.mousePosition;
                float diffX = (currentPos - previousPos).x;
                float diffY = (currentPos - previousPos).y;

                diffX *= .2f;
                diffY *= .2f;

                Vector2 direction = new Vector2(diffX, diffY).normalized;
                // Screen x maps to world x and screen y to world z, so dragging upward moves the
                // player along +z.
                this.direction = new Vector3(direction.x, 0, direction.y);

            }
            else if (Input.GetMouseButtonUp(0))
            {

            }
        }

   
        SetRotation(direction);

        if(transform.position.y <= 0.1f)
        {
            _particleSystem.gameObject.transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
            _particleSystem.Play();
            Invoke("delayedGameOver", 1f);
            // Leaving IN_GAME makes the next Update return early, so delayedGameOver is scheduled
            // only once per fall.
            GameManager.instance.gameState = GameStates.MAIN_MENU;
            transform.localScale = new Vector3(.5f, .5f, .5f);
        }
    }

    void FixedUpdate()
    {
        if (GameManager.instance.gameState != GameStates.IN_GAME) {
            return;
        }
       
        _rigidbody.AddForce(direction.normalized * moveForce);

        // Height below which an 80-unit downward force is added each physics step: 1.4 on map 0,
        // 1.72 on map 1, 1.6 on any other.
        float pushDownHeight = 1.6f;
        if (MapManager.instance.activeMapIndex == 0)
        {
            pushDownHeight = 1.4f;
        }else if (MapManager.instance.activeMapIndex == 1)
        {
            pushDownHeight = 1.72f;
        }
        if (transform.position.y <= pushDownHeight)
        {
            _rigidbody.AddForce(Vector3.down * 80);
        }
    }

    void LateUpdate()
    {
        // Running in LateUpdate lets the camera follow the frame's final position.
        Camera.main.transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y, transform.position.z - 20f);
    }

    void delayedGameOver() {
        GameManager.instance.gameOver(false);
    }

    public void resetPosition(Vector3 startPos)
    {
        // Zeroing velocity and making the body kinematic stops leftover motion before the player
        // is moved.
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.isKinematic = true;
        transform.position = new Vector3(0,1.8f,-20);
        direction = Vector3.right;
        SetRotation(direction);
        transform.eulerAngles = new Vector3(0,90,0);
        Camera.main.transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y, transform.position.z - 20f);
        score =0;
        killCount =0;
        updateScoreText();
    }

      public override void OnCollisionEnter(Collision collision)
    {
        // Without a Player on the other object, direction stays zero and the impulse below adds
        // nothing.
        Vector3 direction = Vector3.zero;
        Player collPlayer = collision.gameObject.GetComponent<Player>();
        float otherPlayerSize = 0.5f;
        if (collPlayer != null)
        {
            // lastBeenHitBy is what GameManager.anAIDied uses to credit a kill if that player
            // later dies.
            collPlayer.lastBeenHitBy = this;
            collPlayer.canDropTimer = 2f;
            collPlayer.gameObject.layer = 9;
            direction = collPlayer.direction;

            
            otherPlayerSize = collPlayer.playerSize;
        }

        float sizeRatio = GetRelativeSize(otherPlayerSize, playerSize);

        // Impulse along the other player's direction, scaled by hitPower and by the ratio
        // GetRelativeSize derives from both sizes.
        _rigidbody.AddForce(direction * hitPower * sizeRatio, ForceMode.Impulse);

    }
}
