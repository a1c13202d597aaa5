/*
 * Runs a continue countdown: the counter drops by one each beat interval with an animation and a
 * heartbeat sound, and switches to a warning material near the end. When time runs out, the screen
 * moves to a failure or tally menu. ResetScreen loads the continue store item and fills the texts
 * from its quantity or, if none are left, from the coin balance and the item cost. A successful
 * continue stops the count, returns to the HUD and respawns the player.
 */
using UnityEngine;

public class ContinueScreen : MonoBehaviour
{

    public int beatsToContinue = 10;
    public Material counterNormal;
    public Material counterRunningLow;
    public float redTextTimeLeft = 3.0f;
    public float beatInterval = 1.0f;
    public Animation counterAnimation;
    public TextMesh counterText;
    public TextMesh continuesDisplayText;
    public TextMesh continueButtonText;
    public MissionControl missionControl;
    public UIMenuManager uiMenuManager;
    public UIMenu hud;
    public UIMenu scoreTally;
    public UIMenu missionFailedScreen;
    public string continueDisplayPrefix = "CONTINUES: ";
    public string continueItemID = "continues_1";
    public string buttonTextWithContinues = "HELL YES";
    public string buttonTextNoContinues = "YES";
    public AudioClip heartBeat;
    public AudioClip continueSound;

    /// <summary>
    /// Cleared by GiveUp and by a successful continue, so Update stops and GiveUp cannot run twice.
    /// </summary>
    private bool counting = true;
    float timeLeft = 0;
    float lastBeat = 0;
    int beatsLeft;

    StoreItem continueStoreItem;





    // Use this for initialization
    void Start()
    {
        ResetScreen();
    }

    // Update is called once per frame
    void Update()
    {
        if(!counting)
        {
            return;
        }
        timeLeft -= DeltaRealtime.deltaRealtimeCapped;
        // lastBeat marks the time of the previous beat, and a beat fires once timeLeft has fallen
        // a full interval below it. With 10 beats of 1.0s, timeLeft and lastBeat both start at 10;
        // when timeLeft reaches 9, lastBeat becomes 9 and the counter shows 9. At most one beat
        // fires per frame.
        if(lastBeat >= timeLeft + beatInterval)
        {
            lastBeat -= beatInterval;
            beatsLeft--;
            counterAnimation.Play();
            audio.PlayOneShot(heartBeat);
            // With the default values, the warning material appears when lastBeat reaches 3.0,
            // which is when the counter shows 3.
            if(lastBeat <= redTextTimeLeft)
            {
                counterText.renderer.sharedMaterial = counterRunningLow;
            }
            counterText.text = beatsLeft.ToString();
        }
        // This is checked after the beat test, so the final frame can play a beat and then give up
        // within the same Update.
        if(timeLeft < 0)
        {
            GiveUp();
        }

    }


    void ResetScreen()
    {
        counting = true;
        continueStoreItem = Store.GetStoreItem(continueItemID);
        beatsLeft = beatsToContinue;
        timeLeft = beatsToContinue * beatInterval;
        lastBeat = timeLeft;
        counterText.renderer.sharedMaterial = counterNormal;
        counterText.text = beatsLeft.ToString();
        counterAnimation.Play();
        int continueAmount = continueStoreItem.GetQuantity();
        if(continueAmount > 0)
        {
            continuesDisplayText.text = continueDisplayPrefix + continueAmount.ToString();
            continueButtonText.text = buttonTextWithContinues;
        }
        else
        {
            // With no continues left, the display shows the coin balance and the button shows the
            // item's cost text.
            continuesDisplayText.text = "r" + Wallet.GetCoins().ToString();
            continueButtonText.text = buttonTextNoContinues + " " + continueStoreItem.GetCostText();
        }
    }

    void GiveUp()
    {
        counting = false;
        AnalyticsGamePhase.SetNewPhaseStatic(AnalyticsGamePhase.GamePhase.End_Mission_Screens);
        switch(GameModeManager.GetTallyScreenType())
        {
            case GameModeSettings.TallyScreenType.Medal:
                uiMenuManager.TransitionToMenu(missionFailedScreen, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
                break;
            default:
                uiMenuManager.TransitionToMenu(scoreTally, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
                break;
        }
    }

    void ContinuePressed()
    {
        // If UseItem returns false, nothing happens and the countdown keeps running.
        if(continueStoreItem.UseItem())
        {
            counting = false;
            uiMenuManager.TransitionToMenu(hud, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
            GameObject player = CachedUniqueTagObjectMap.GetObject("Player");
            player.gameObject.SendMessage("OnRespawn", true);
            player.gameObject.SendMessage("OnRespawnLate", true);
            GameModeManager.ContinueUsed();
            audio.PlayOneShot(continueSound);
            InGameAchievementManager.ReportAchievement("continue", 1);
            AnalyticsHelper.ReportMissionEvent(Application.loadedLevel, AnalyticsHelper.Condition.Continued);
        }
    }
}
