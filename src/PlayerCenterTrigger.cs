/*
 * Reacts to the player's trigger volume touching tagged scene objects. Track markers set
 * savepoints, start or resync the music, play scene animations, change fog and end levels, and
 * obstacles and arrows are scored as hits. OnTriggerEnter runs four separate checks in a row, so
 * one collider can match a savepoint, a scene event, the Query tag and a hit check all at once.
 * Arrows are judged in OnTriggerExit against the direction last passed to ToggleKeyHit, which
 * nothing in this class calls. Every hit flashes the center material and destroys the hit object.
 */
using UnityEngine;

public class PlayerCenterTrigger : MonoBehaviour
{
    /// <summary>
    /// Its _Color is flashed on a hit and restored by resetColor, and the change shows on every
    /// renderer that shares this material.
    /// </summary>
    [SerializeField] private Material centerMaterial;
    [SerializeField] private GameObject panelB;
    [SerializeField] private GameObject carRow1;
    [SerializeField] private GameObject carRow2;
    [SerializeField] private GameObject carRow3;
    [SerializeField] private GameObject childShipsRight;
    [SerializeField] private GameObject childShipsLeft;
    [SerializeField] private GameObject bgVideoPanel;

    /// <summary>
    /// Hold the last arrow direction given to ToggleKeyHit. At most one is true after a call, and
    /// nothing here clears them, so a direction stays armed for every later arrow until the other
    /// key is reported.
    /// </summary>
    private bool isRightKeyHit = false;
    private bool isLeftKeyHit = false;

    /// <summary>
    /// A few branches match on the object's name rather than its tag, so those objects only trigger
    /// if named exactly as written. Each FindObjectOfType call searches the scene again on every
    /// entry.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        // Each savepoint branch stores its label with GManager and passes Music.checkSyncSong a
        // fixed value that belongs to that point.
        if (collider.gameObject.tag == "Song1Savepoint")
        {    
            FindObjectOfType<GManager>().SetSavepoint("Song1.1");
            FindObjectOfType<Music>().checkSyncSong(88.54f);
        }
        else if(collider.gameObject.name == "Song1Savepoint0")
        {
            FindObjectOfType<GManager>().SetSavepoint("Song1.0");
            FindObjectOfType<Music>().checkSyncSong(59.98f);
        }
        else if (collider.gameObject.tag == "Song2Savepoint1")
        {
            FindObjectOfType<GManager>().SetSavepoint("Song2.1");
            FindObjectOfType<Music>().checkSyncSong(43.6f);
        }
        else if (collider.gameObject.tag == "Song2Savepoint2")
        {
            FindObjectOfType<GManager>().SetSavepoint("Song2.2");
            FindObjectOfType<Music>().checkSyncSong(63.56f);
        }
        else if (collider.gameObject.tag == "Song2Savepoint3")
        {
            FindObjectOfType<GManager>().SetSavepoint("Song2.3");
            FindObjectOfType<Music>().checkSyncSong(109.41f);
        }
        else if (collider.gameObject.name == "Song2Savepoint4")
        {
            FindObjectOfType<GManager>().SetSavepoint("Song2.4");
            FindObjectOfType<Music>().checkSyncSong(155.05f);
        }
        
        // This chain is separate from the savepoint chain above, and only the first matching tag
        // or name in it runs.
        if(collider.gameObject.tag == "MusicTrigger")
        {
            FindObjectOfType<Music>().startMusic();
            FindObjectOfType<GManager>().InitialText();
            // Missed arrows are forgiven from the moment the music starts until an "ArrowTrigger"
            // is passed, where the ArrowTrigger branch below turns forgiveness off.
            FindObjectOfType<GManager>().setForgivenessMissedArrows(true);
        }
        else if (collider.gameObject.tag == "Sync1")
        {
            FindObjectOfType<Music>().syncSong(0f);
        }
        else if(collider.gameObject.name == "BeatSync0")
        {
            FindObjectOfType<Music>().syncSong(3.88f);
        }
        else if (collider.gameObject.tag == "Song1Beatsync1")
        {
            FindObjectOfType<Music>().checkSyncSong(59.96f);
        }
        else if (collider.gameObject.tag == "Song1Beatsync2")
        {
            FindObjectOfType<Music>().checkSyncSong(120.32f);
        }
        else if (collider.gameObject.tag == "CarRow1Trigger") carRow1.GetComponent<Animator>().Play("CarRow");
        else if (collider.gameObject.tag == "CarRow2Trigger") carRow2.GetComponent<Animator>().Play("CarRow2");
        else if (collider.gameObject.tag == "CarRow3Trigger") carRow3.GetComponent<Animator>().Play("CarRow3");
        else if (collider.gameObject.tag == "Level1End")
        {
            // Ending level 1 also calls CameraFollow.levelEnd, which the Level2End branch does
            // not.
            FindObjectOfType<Music>().PlayCheerSound();
            FindObjectOfType<GManager>().Song1Won();
            FindObjectOfType<CameraFollow>().levelEnd();
        }

        else if (collider.gameObject.tag == "ArrowTrigger")
        {
            FindObjectOfType<GManager>().setForgivenessMissedArrows(false);
        }
        else if (collider.gameObject.tag == "StopFollowing") FindObjectOfType<CameraFollow>().stopFollowing();
        else if (collider.gameObject.tag == "FogTrigger")
        {
            // The fog state at any point depends on which marker was passed last. This one turns
            // fog on at 0.02, PlaneB-Pullback thins it to 0.007, and FogOff disables it.
            RenderSettings.fog = true;
            RenderSettings.fogDensity = 0.02f;
        }
        else if (collider.gameObject.tag == "PlaneB-Pullback")
        {
            RenderSettings.fogDensity = 0.007f;
            RenderSettings.fogColor = new Color(0f, 0f, 0f, 0.8f);
            panelB.GetComponent<Animator>().Play("PanelPullback");
        }
        else if (collider.gameObject.tag == "FogOff") RenderSettings.fog = false;
        else if (collider.gameObject.tag == "FogColorBlack") { RenderSettings.fogColor = new Color(0f, 0f, 0f, 1f); }
        else if (collider.gameObject.tag == "ShipAnimationTrigger") {
            childShipsRight.GetComponent<Animator>().Play("ChildShipsRight");
            childShipsLeft.GetComponent<Animator>().Play("ChildShipsLeft");
        }
        else if(collider.gameObject.tag == "ShipAnimationStop")
        {
            // Disabling the Animators freezes both ship groups in their current pose instead of
            // playing any closing state.
            childShipsRight.GetComponent<Animator>().enabled = false;
            childShipsLeft.GetComponent<Animator>().enabled = false;
        }
        else if (collider.gameObject.tag == "Song2Beatsync1")
        {
            FindObjectOfType<Music>().checkSyncSong(22.01f);
        }
        else if (collider.gameObject.tag == "Song2Beatsync2")
        {
            FindObjectOfType<Music>().checkSyncSong(88.49f);
        }
        else if (collider.gameObject.tag == "Song2Beatsync3")
        {
            FindObjectOfType<Music>().checkSyncSong(154.96f);
        }
        else if (collider.gameObject.tag == "Level2End")
        {
            FindObjectOfType<Music>().PlayCheerSound();
            FindObjectOfType<GManager>().Song2Won();
        }

        // Query is checked on its own, so it runs even when the same object already matched a
        // branch above.
        if(collider.gameObject.tag == "Query")
        {
            FindObjectOfType<Music>().QuerySongPosition();
        }

        // Obstacles score on entry, while arrow colliders here only call
        // displayArrowMissText(false). LeftArrow and RightArrow objects are scored on exit
        // instead.
        if (collider.gameObject.tag == "Obstacle")
        {
            successfulHit(collider);
        }
        else if(collider.gameObject.tag == "ArrowCollider")
        {
            FindObjectOfType<GManager>().displayArrowMissText(false);    
        }
        else if(collider.gameObject.tag == "ArrowColliderSide")
        {
            FindObjectOfType<GManager>().displayArrowMissText(false);
        }
    }

    /// <summary>
    /// Any string other than "right" or "left" leaves both flags unchanged. For example, "left"
    /// after "right" gives left true and right false.
    /// </summary>
    public void ToggleKeyHit(string key)
    {
        if(key == "right")
        {
            isRightKeyHit = true;
            isLeftKeyHit = false;
        }else if(key == "left")
        {
            isLeftKeyHit = true;
            isRightKeyHit = false;
        }
    }

    private void resetColor()
    {
        // This is the idle colour: light grey at 0.3 alpha. The hit colour below uses 0.8 alpha.
        centerMaterial.SetColor("_Color", new Color(0.78f, 0.78f, 0.78f, 0.3f));
    }

    private void successfulHit(Collider collider)
    {
        // Obstacle entry and matching arrow exits both reach this method.
        centerMaterial.SetColor("_Color", new Color(0.67f, 0.90f, 0.85f, 0.8f));
        // Invoke finds resetColor by its name, so renaming that method stops the reset without a
        // compile error. Each hit schedules its own reset: hits at 0s and 0.2s give resets at 0.3s
        // and 0.5s, so the colour returns only 0.1s after the second flash.
        Invoke("resetColor", 0.3f);
        // Destroy removes the hit object at the end of the current frame.
        Destroy(collider.gameObject);
    }

    private void OnTriggerExit(Collider collider)
    {
        // An arrow scores only if the last reported key matches its direction as it leaves the
        // trigger. A mismatched arrow leaves with no hit and is not destroyed.
        if(collider.gameObject.tag == "LeftArrow")
        {
            if (isLeftKeyHit)
            {
                successfulHit(collider);
            }
        }else if(collider.gameObject.tag == "RightArrow")
        {
            if (isRightKeyHit)
            {
                successfulHit(collider);
            }
        }
    }
}
