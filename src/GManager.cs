/*
 * Runs the game's state across scenes: it keeps one persisting manager, starts the player after
 * the splash delay, records savepoints, counts missed arrows, handles crashes and wins, and drives
 * the menus and on-screen text. Each scene load brings a new manager whose Awake copies
 * restartPoint and restartShift from the old one, destroys it and takes its place. Savepoints
 * therefore survive reloads, while counts and flags start fresh. Crashes come in through
 * PlayerHasCrashed, which stops Music, freezes PlayerMovement and reloads the scene after 4.25
 * seconds; PlayerMovement then reads restartPoint to place the player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement; // Needed to restart scene
using TMPro; // New Text library

public class GManager : MonoBehaviour
{
    // Game state properties

    public bool isWrecked = false; // Player isn't wrecked at start
    /// <summary>
    /// Z position at which PlayerMovement places the player after a reload; 0 means no savepoint,
    /// so the player starts from the scene's own position.
    /// </summary>
    public float restartPoint = 0f;
    /// <summary>
    /// Added to the x position of all three player pieces, but only when restartPoint is nonzero.
    /// </summary>
    public float restartShift = 0f;
    /// <summary>
    /// Set in Awake from the active scene name; any scene not named Song1 is treated as Song2.
    /// </summary>
    string currentScene;
    int missedArrows = 0;
    /// <summary>
    /// When true, misses are shown without being counted; it is set from outside through
    /// setForgivenessMissedArrows.
    /// </summary>
    bool forgiveMissedArrows = false;
    /// <summary>
    /// Stays set for 0.7 seconds after a counted miss, so that one miss reported more than once
    /// within that window is counted once.
    /// </summary>
    bool ignoreMissedArrows = false;
    public bool isSplashScreenFinished = false;
    bool isGameWon = false;


    // UI text related
    [SerializeField]
    private TextMeshProUGUI textUI;
    [SerializeField]
    private TextMeshProUGUI subtextUI;
    [SerializeField]
    private TextMeshProUGUI InstructionsUI;
    [SerializeField]
    private TextMeshProUGUI SavepointUI;

    // Additional text menus
    [SerializeField]
    private GameObject mainMenu;

    [SerializeField]
    private GameObject socialsMenu;

    [SerializeField]
    private GameObject nextLevelMenu;

    [SerializeField]
    Button restartSavepointBtn;

    [SerializeField]
    GameObject videoPanel;

    [SerializeField]
    GameObject gamewinMenu;

    [SerializeField]
    GameObject splashScreen;

    // Main class instance
    private static GManager instance;
    // Next level menu, behind instance
    bool isNextLevelMenuOpen = false;

    
    private void Awake() {

        // Runs start of each level 
        // Default to Song1 if currentScene is null
        if (currentScene == null)
        {
            // A scene other than Song1 has no splash screen to wait for, so its start is not
            // delayed.
            if (SceneManager.GetActiveScene().name == "Song1")
            {
                currentScene = "Song1";
            }
            else
            {
                currentScene = "Song2";
                isSplashScreenFinished = true;
            }
            
        }

        // Check if game manager has been created
        // If not, store instance in "instance"
        if (instance == null)
        {
            // The first manager simply registers itself and survives scene loads.
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            // Now do things with old "instance" (i.e bring over the save point states)
            restartPoint = instance.restartPoint;
            restartShift = instance.restartShift;
            // A reload skips the splash delay and reopens miss counting; only the savepoint was
            // copied above, and everything else on this manager starts from its defaults.
            ignoreMissedArrows = false;
            isSplashScreenFinished = true;

            // Get rid of old instance, then make a new instance
            Destroy(instance.gameObject);
            // From here on the static instance points at this manager, so the next load repeats
            // the same handover.
            instance = this;
            DontDestroyOnLoad(gameObject);

            // Set default missed arrows to 0
            missedArrows = 0;
       }

        // If savepoint, destroy video
        if (restartPoint > 3000f)
        {
            // Example: savepoints Song2.3 (3170) and Song2.4 (4528) lie past 3000, so restarting
            // from them removes the video panel; the other savepoints keep it.
            Destroy(videoPanel);
        }

        // Play game 

        if (!isSplashScreenFinished)
        {
            // On the first load of Song1 the player waits 5.85 seconds for the splash screen; the
            // string passed to Invoke must match the method name startGame exactly.
            Invoke("startGame", 5.85f); // invokes game after 5.85 sec
        }
        else
        {
            startGame(); // bypass splashscreen if game won or savepoint
        }
       
        
    }

    void Start() {
        // Cursor is hidden at start
        Cursor.visible = false;
    }

    void startGame()
    {
        // Only Song1 has the splash screen, so only there is it hidden.
        if (currentScene == "Song1")
        {
            splashScreen.SetActive(false);
        }

        // Begin movement of player
        isSplashScreenFinished = true;
        FindObjectOfType<PlayerMovement>().startMovementNow();
    }

    void startScene1()
    {
        
        Invoke("hideText", 6.5f);
    }

    public void InitialText()
    {
        if (SceneManager.GetActiveScene().name == "Song1")
        {
            InstructionsUI.text = "Left/Right to move, and catch the beat";
        }
        else
        {
            InstructionsUI.text = "Move when on the arrow";
        }
        InstructionsUI.enabled = true;
        // The instruction line shows for 6 seconds; miss messages reuse the same text field.
        Invoke("hideInstructionsText", 6f);
    }

    public void SetSavepoint(string SaveID)
    {
        // scrub clears the savepoint even while wrecked, so restartLevel always restarts from the
        // beginning.
        if (SaveID == "scrub")
        {
            restartPoint = 0f;
            restartShift = 0f;
            return;
        }

        // While wrecked, reaching a savepoint is ignored, so a savepoint cannot be recorded after
        // a crash.
        if (isWrecked)
        {
            return;
        }

        // Each ID maps to a z position and an x shift that PlayerMovement reads on reload; an ID
        // not listed here keeps the current values but still shows the savepoint text.
        if (SaveID == "Song1.0")
        {
            restartPoint = 1672f;
            restartShift = 3f;
        }
        else if (SaveID == "Song1.1")
        {
            restartPoint = 2527f;
            restartShift = 9f;
        }
        else if (SaveID == "Song2.1")
        {
            restartPoint = 1223f;
            restartShift = 3f;
        }
        else if (SaveID == "Song2.2")
        {
            restartPoint = 1811f;
            restartShift = 0f;
        }
        else if (SaveID == "Song2.3")
        {
            restartPoint = 3170f;
            restartShift = 0f;
        }
        else if (SaveID == "Song2.4")
        {
            restartPoint = 4528f;
            restartShift = 0f;
        }

        displaySaveText();
    }

    public void PlayerHasCrashed(bool isFromArrow) {
        // This guard makes repeated reports trigger the crash only once, such as PlayerCollision
        // calling on every frame of contact; restartScene clears the flag.
        if (!isWrecked)
        {
            isWrecked = true;
            FindObjectOfType<Music>().PlayerHasCrashed();
            FindObjectOfType<PlayerMovement>().playerHasCrashed();
            displayWreckedText(isFromArrow);

            Invoke("restartScene", 4.25f);
        }
       
    }

    // Menu functions

    // Main menu
    public void openMenu()
    {
        // The main menu stays shut while the next-level or win menu is up.
        if (isNextLevelMenuOpen || isGameWon)
        {
            return; // Don't open if someone is in another menu
        }
        mainMenu.SetActive(true);
        Cursor.visible = true;
        // Restart-from-savepoint is offered only when a savepoint is set.
        if (restartPoint > 0)
        {
            restartSavepointBtn.interactable = true;
        } else
        {
            restartSavepointBtn.interactable = false;
        }
        // ToggleMusic flips between pause and resume, so openMenu and closeMenu must alternate to
        // keep the music paused exactly while the menu is open.
        FindObjectOfType<Music>().ToggleMusic();
    }

    public void closeMenu()
    {
        mainMenu.SetActive(false);
        socialsMenu.SetActive(false);
        Cursor.visible = false; // Close cursor for player
        FindObjectOfType<Music>().ToggleMusic();
        FindObjectOfType<PlayerMovement>().Unpause();
    }

    public void restartLevel()
    {
        // Clearing the savepoint first means the new manager copies restartPoint 0, and the player
        // starts from the scene's beginning.
        SetSavepoint("scrub");
        restartScene();
    }

    public void quitGame()
    {
        Application.Quit();
    }


    // Socials menu
    public void onSocialsClick()
    {
        mainMenu.SetActive(false);
        socialsMenu.SetActive(true);
    }

    public void onGameWinSocialsClick()
    {
        gamewinMenu.SetActive(false);
        socialsMenu.SetActive(true);
    }

    public void onBackClick()
    {
        // Back returns to whichever menu opened the socials panel: the win menu once the game is
        // won, otherwise the main menu.
        if (isGameWon)
        {
            gamewinMenu.SetActive(true);
        } else
        {
            mainMenu.SetActive(true);
        }

        socialsMenu.SetActive(false);
    }


    // Next level menu 
    public void Song1Won()
    {
        if (isWrecked)
        {
            return; // Not actually won if you're wrecked!
        }
        Cursor.visible = true; // Show cursor for player
        nextLevelMenu.SetActive(true);
        // This flag blocks openMenu while the next-level menu is on screen.
        isNextLevelMenuOpen = true;
    }

    public void Song2Won()
    {
        if (isWrecked)
        {
            return; // Not actually won if you're wrecked!
        }
        Cursor.visible = true; // Show cursor for player
        gamewinMenu.SetActive(true);
        // This flag also blocks openMenu and sends the socials Back button to the win menu.
        isGameWon = true;
    }

    void getFirstSong()
    {
        SceneManager.LoadScene("Song1");
    }

    public void getSecondSong()
    {
        nextLevelMenu.SetActive(false);
        // The Song1 savepoint is cleared so Song2 starts from its beginning; restartShift is left
        // as it is, but PlayerMovement only applies it when restartPoint is nonzero.
        restartPoint = 0f;
        SceneManager.LoadScene("Song2");
    }

    void displayWreckedText(bool isFromArrow)
    {
       
            textUI.text = "BeatCrash!";
            // The subtext names the cause only for an arrow-triggered crash in Song2.
            if (currentScene == "Song2")
            {
                if (isFromArrow)
                {
                    subtextUI.text = "Missed too many arrows";
                }
            } 
        
        




        textUI.enabled = true;
        InstructionsUI.enabled = false; // Disables instruction text when crashed
    }

    void displaySaveText()
    {
        SavepointUI.text = "Savepoint Activated!";
        SavepointUI.enabled = true;

        // The notice shows for 1.3 seconds.
        Invoke("hideSavepointText", 1.3f);
    }

    public void setForgivenessMissedArrows(bool forgiveState)
    {
        forgiveMissedArrows = forgiveState;
    }

    public void displayArrowMissText(bool early)
    {
        // Misses are dropped while wrecked or within the 0.7-second window after a counted miss.
        if (ignoreMissedArrows || isWrecked)
        {
            return;
        }
        if (!forgiveMissedArrows)
        {
            missedArrows++; // Increment only if not past song1
            ignoreMissedArrows = true;
            Invoke("resetIgnoreMissedArrows", .7f);
        }
        // Example: the first three counted misses show 1/3, 2/3 and 3/3; the fourth crashes the
        // player instead of showing text.
        if (missedArrows == 4)
        {
            PlayerHasCrashed(true); // Triggered from arrow
            return;
        }


        string earlyOrLate;
      
            if (early)
            {
                earlyOrLate = "Early";
            }
            else
            {
                earlyOrLate = "Late";
            }
        

        // Under forgiveness the count is neither raised nor shown.
        if (forgiveMissedArrows)
        {
            InstructionsUI.text = "Arrow Missed, " + earlyOrLate + "!";
        }
        else if (missedArrows < 4)
        {
            InstructionsUI.text = string.Format("Arrow Missed, {0}! {1}/3", earlyOrLate, missedArrows);
        }


        InstructionsUI.enabled = true;


        // Each message clears after 1.5 seconds, though a hide still pending from an earlier
        // message can clear it sooner.
        Invoke("hideInstructionsText", 1.5f);

    }

    void resetIgnoreMissedArrows()
    {
        ignoreMissedArrows = false;
    }

        

    /// <summary>
    /// Reloading the active scene creates a new manager, which inherits the savepoint from this one
    /// in its Awake.
    /// </summary>
    public void restartScene()
    {
        isWrecked = false; // Turn off wrecked state
        hideText();
        hideInstructionsText();
        hideSavepointText();

        // Reload scene
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void hideText()
    {
        textUI.enabled = false;
    }

    void hideInstructionsText()
    {
        InstructionsUI.enabled = false;
    }

    void hideSavepointText()
    {
        SavepointUI.enabled = false;
    }

    public void openTwitter()
    {
        Application.OpenURL("https://twitter.com/sample_studio");
    }

    public void openYoutube()
    {
        Application.OpenURL("https://www.youtube.com/@sample_studio");
    }

    public void openTiktok()
    {
        Application.OpenURL("https://www.tiktok.com/@sample_studio");
    }

    public void openFacebook()
    {
        Application.OpenURL("https://www.facebook.com/samplestudio");
    }
}
