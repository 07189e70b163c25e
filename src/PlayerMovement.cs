using UnityEngine;
using UnityEngine.SceneManagement; // Needed to find starting scene

/// <summary>
/// Moves the three linked pieces forward at a constant speed and sideways in fixed steps of 3
/// units.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    // Game entities
    [SerializeField]
    Rigidbody leftRb;
    [SerializeField]
    Transform leftTransform;

    [SerializeField]
    Rigidbody rightRb;
    [SerializeField]
    Transform rightTransform;

    [SerializeField]
    Rigidbody centerRb;
    [SerializeField]
    Transform centerTransform;

    // Game trial and error system
    string inputMemory;
    bool playerWrecked = false;
    bool isPanelStopped = false;
    public float movementSpeed = 0; // How fast player moves in space
    float restartSavePoint = 0f;
    float restartShift = 0f;
    bool isPaused = false;
    bool startMovement = false;


    // Movement and key state
    bool isMovementFinished = true;
    bool isLeftKeyUp = true;
    bool isRightKeyUp = true;

    // Speed sets shift amount for every existing cube
    float shiftSpeed = 0;

    // Initial position

    float leftStartingPosition;


    private void Awake()
    {
        if (SceneManager.GetActiveScene().name == "Song1")
        {
            // The two levels differ slightly in forward speed, which keeps the run in time with
            // each song.
            movementSpeed = 1493f;
            shiftSpeed = 1.5f;
        } else
        {
            movementSpeed = 1482f;
            shiftSpeed = 1.5f;
        }


        // startMovement is true here only when GManager's Awake, which runs first, has already
        // started the player: on a reload or in Song2. Only then is the player placed at the
        // savepoint below; a fresh Song1 returns here and waits for the splash screen.
        if (!startMovement)
        {
            return; // Movement hasn't started yet
        }

        // Check if restart point exists
        restartSavePoint = FindObjectOfType<GManager>().restartPoint;

        if (restartSavePoint != 0f)
        {
            // Get the shift amount (hardcoded into savepoint), then sets player accordingly
            restartShift = FindObjectOfType<GManager>().restartShift;
            leftTransform.position = new Vector3(leftTransform.position.x + restartShift, leftTransform.position.y, restartSavePoint);
            rightTransform.position = new Vector3(rightTransform.position.x + restartShift, rightTransform.position.y, restartSavePoint);
            centerTransform.position = new Vector3(centerTransform.position.x + restartShift, centerTransform.position.y, restartSavePoint);

        }


        // Velocity scales with the physics step: 1493 × 0.02 = 29.86 units/s at the default fixed
        // step.
        leftRb.velocity = new Vector3(0f, 0f, movementSpeed * Time.deltaTime);
        rightRb.velocity = new Vector3(0f, 0f, movementSpeed * Time.deltaTime);
        centerRb.velocity = new Vector3(0f, 0f, movementSpeed * Time.deltaTime);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!isPaused)
            {
                // isPaused is cleared again only through Unpause, called from GManager.closeMenu.
                FindObjectOfType<GManager>().openMenu();
                isPaused = true;
            }
            else
            {
                FindObjectOfType<GManager>().closeMenu(); // Resume code is in here
            }
        }

        // Cancel if any of these are true
        if (playerWrecked || isPaused || !startMovement)
        {
            return;
        }


        // Movement system init speed
     
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            {
                // A new step starts only after the last one finishes and the same key has been
                // released, so holding a key moves just one lane.
                if (!isMovementFinished || !isLeftKeyUp)
                {
                    return;
                }
                // Lane limits apply to the left piece's X; a step that would start beyond them is
                // refused.
                if (leftTransform.position.x <= -14.35)
                {
                    return;
                }

                // Update key count variables
                isMovementFinished = false;
                isLeftKeyUp = false;

                // Set starting position (for shift function)
                leftStartingPosition = leftTransform.position.x;

                // Have memory of move left
                inputMemory = "left";
                // Tells the center trigger which direction was pressed, for judging arrow hits.
                FindObjectOfType<PlayerCenterTrigger>().ToggleKeyHit("left");

            }
            else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            {
                if (!isMovementFinished || !isRightKeyUp)
                {
                    return;
                }
                // The outer right lane sums to 3.6399998 in floats, so the limit sits 0.01 inside it
                // as the left one does.
                if (leftTransform.position.x >= 3.63f)
                {
                    return;
                }

                // Update key count variables
                isMovementFinished = false;
                isRightKeyUp = false;

                // Set starting position (for shift function)
                leftStartingPosition = leftTransform.position.x;

                // Have memory of move right
                inputMemory = "right";
                FindObjectOfType<PlayerCenterTrigger>().ToggleKeyHit("right");
            }

            if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.LeftArrow))
            {
                isLeftKeyUp = true;
            }
            else if (Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.RightArrow))
            {
                isRightKeyUp = true;
            }
 
    }

    private void FixedUpdate()
    {
        if (!startMovement)
        {
            return;
        }

        if (isPaused) // Pause game system
        {
        
            leftRb.velocity = new Vector3(0f, 0f, 0f);
            rightRb.velocity = new Vector3(0f, 0f, 0f);
            centerRb.velocity = new Vector3(0f, 0f, 0f);
            return;
        }
        //Running code


        leftRb.velocity = new Vector3(0f, 0f, movementSpeed * Time.deltaTime);
        rightRb.velocity = new Vector3(0f, 0f, movementSpeed * Time.deltaTime);
        centerRb.velocity = new Vector3(0f, 0f, movementSpeed * Time.deltaTime);


        // Left shift code
        if (inputMemory == "left" & !isMovementFinished)
        {

            //If has moved 2.9f, resets the inputs
            if (leftTransform.position.x <= leftStartingPosition - 2.9f)
            {
                // Revert variables for player state
                isMovementFinished = true;
                inputMemory = null;

                return; // Get out of the flow chart
            }
            
            // Send left
            leftTransform.position = new Vector3(leftTransform.position.x - shiftSpeed, leftTransform.position.y, leftTransform.position.z);
            rightTransform.position = new Vector3(rightTransform.position.x - shiftSpeed, rightTransform.position.y, rightTransform.position.z);
            centerTransform.position = new Vector3(centerTransform.position.x - shiftSpeed, centerTransform.position.y, centerTransform.position.z);


        }
        else if (inputMemory == "right" & !isMovementFinished)
        {

            // If has moved 2.9f, resets the input
            if (leftTransform.position.x >= leftStartingPosition + 2.9f)
            {
                // Revert variables for player state
                isMovementFinished = true;
                inputMemory = null;

                return; // Get out of the flow chart
            }


            // Send right
            leftTransform.position = new Vector3(leftTransform.position.x + shiftSpeed, leftTransform.position.y, leftTransform.position.z);
            rightTransform.position = new Vector3(rightTransform.position.x + shiftSpeed, rightTransform.position.y, rightTransform.position.z);
            centerTransform.position = new Vector3(centerTransform.position.x + shiftSpeed, centerTransform.position.y, centerTransform.position.z);
        }



    }



    public void Unpause()
    {
        isPaused = false;
    }

    public void playerHasCrashed()
    {
        playerWrecked = true;
    }

    public void startMovementNow()
    {
        startMovement = true;
        // Gravity is turned off for the left and right bodies only; the center keeps its own
        // setting.
        leftRb.useGravity = false;
        rightRb.useGravity = false;
    }

}
