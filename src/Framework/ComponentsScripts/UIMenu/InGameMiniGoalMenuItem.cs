/*
 * Shows one mini goal in an in-game menu slot: description lines, icons, completion percentage,
 * reward text and a medal stamp. Awake caches the original description positions, animation names
 * and child renderers, and the other methods depend on those caches. SetCurrentGoal, SwapGoal and
 * UpdateMiniGoal all refresh through SetGoalUI. SetGoalUI resets the medal, fills every field and
 * finally re-lays out the description lines. StampMedal, SlideOn, SlideOff and SwapGoal return
 * durations so callers can wait for the animation to finish.
 */
using UnityEngine;

public class InGameMiniGoalMenuItem : MonoBehaviour
{
    public TextMesh description1, description2, description3, completion, reward;
    public Renderer greyIcon, icon, background;

    public SlideOnOff slideOnOff;

    private InGameAchievement currentGoal = null;


    private Vector3 originalDescription1Position = Vector3.zero, originalDescription2Position = Vector3.zero, originalDescription3Position = Vector3.zero;


    public AudioClip medalAwardedSound;
    public AnimationClip medalAwardedAnimation;
    private string medalAwardedAnimationName;
    public AnimationClip medalOffAnimation;
    private string medalOffAnimationName;

    private Renderer[] renderers;

    public Texture defaultBackgroundTexture;

    private void Awake()
    {
        originalDescription1Position = description1.transform.localPosition;
        originalDescription2Position =  description2.transform.localPosition;
        originalDescription3Position = description3.transform.localPosition;

        medalAwardedAnimationName = medalAwardedAnimation.name;
        medalOffAnimationName = medalOffAnimation.name;

        renderers = GetComponentsInChildren<Renderer>();
    }

    private void SetDescriptionPositions()
    {
        // Positions are restored first so repeated layouts start from the authored spots instead
        // of stacking offsets.
        description1.transform.localPosition = originalDescription1Position;
        description2.transform.localPosition = originalDescription2Position;
        description3.transform.localPosition = originalDescription3Position;

        // With only one line of text, description1 is moved down to description2's height.
        if (description2.text == string.Empty)
        {
            Vector3 tempPos = originalDescription1Position;
            tempPos.y = originalDescription2Position.y;

            description1.transform.localPosition = tempPos;
        }
        else if (description3.text == string.Empty)
        {
            // With two lines, description1's y becomes the midpoint of the two original heights,
            // and description2 mirrors it. For example, original y values of 2 and 0 become 1 and
            // -1. description2 also takes description1's x and z.
            Vector3 tempPos = originalDescription1Position;

            tempPos.y += originalDescription2Position.y;
            tempPos.y /= 2;

            description1.transform.localPosition = tempPos;

            tempPos.y = -tempPos.y;

            description2.transform.localPosition = tempPos;
        }
    }

    public void UpdateMiniGoal()
    {
        SetGoalUI(currentGoal);
    }

    public bool HasGoal()
    {
        return currentGoal != null;
    }

    public bool IsComplete()
    {
        if (currentGoal != null)
            return currentGoal.IsComplete();
        else
            return false;

    }

    public InGameAchievement GetCurrentGoal()
    {
        return currentGoal;
    }

    public void Show()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            // Destroyed renderers compare equal to null in Unity, so entries cached in Awake are
            // skipped if they have since been destroyed.
            if (renderers[i] != null)
                renderers[i].enabled = true;
        }
    }

    public void Hide()
    {
        slideOnOff.ResetAtEndOfOn();

        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != null)
                renderers[i].enabled = false;
        }
    }

    public void ResetMedal()
    {
        background.material.SetTexture("_MainTex", defaultBackgroundTexture);
        animation.Play(medalOffAnimationName);
    }

    public float StampMedal()
    {
        // Needs a current goal for its background texture. It returns the stamp clip's length so a
        // caller can wait for it to finish.
        audio.PlayOneShot(medalAwardedSound);

        animation.Play(medalAwardedAnimationName);
        background.material.SetTexture("_MainTex", currentGoal.BackgroundTexture);

        return medalAwardedAnimation.length;
    }

    public void SetMedalAchieved()
    {
        animation.Play(medalAwardedAnimationName);
        // Jumping to normalizedTime 1 shows the stamped end state immediately instead of playing
        // the animation through.
        animation[medalAwardedAnimationName].normalizedTime = 1f;
        background.material.SetTexture("_MainTex", currentGoal.BackgroundTexture);
    }

    public float SlideOn()
    {
        return slideOnOff.SlideOff();
    }

    public float SlideOff()
    {
        return slideOnOff.SlideOn();
    }

    public float SwapGoal()
    {
        // If the manager returns null, the slot is cleared and 0 is returned because nothing
        // slides on.
        InGameAchievement newGoal = InGameAchievementManager.SwapMiniGoal(currentGoal);
        currentGoal = newGoal;

        SetGoalUI(currentGoal);

        if (newGoal != null)
        {
            return SlideOn();
        }
        else
        {
            return 0f;
        }
    }

    public void SetCurrentGoal(InGameAchievement newGoal)
    {
        currentGoal = newGoal;
        SetGoalUI(currentGoal);

        slideOnOff.ResetAtEndOfOff();
    }

    private void SetGoalUI(InGameAchievement newGoal)
    {
        // Clearing the medal first means a newly assigned goal never shows the previous goal's
        // stamp.
        ResetMedal();

        if (newGoal == null)
        {
            description1.text = string.Empty;
            description2.text = string.Empty;
            description3.text = string.Empty;
            completion.text = string.Empty;
            reward.text = string.Empty;
        }
        else
        {

            description1.text = newGoal.description1;
            description2.text = newGoal.description2;
            description3.text = newGoal.description3;
            
            background.material.SetTexture("_MainTex", defaultBackgroundTexture);

            greyIcon.material.SetTexture("_MainTex", newGoal.GreyIconTexture);
            icon.material.SetTexture("_MainTex", newGoal.IconTexture);

            float percentComplete = newGoal.GetCompletionPercentage();

            if (percentComplete > 0)
            {
                // Rounds up, so 12.1 percent shows as "13%". Zero or negative progress shows no
                // text.
                completion.text = Mathf.CeilToInt(percentComplete).ToString() + "%";
            }
            else
            {
                completion.text = string.Empty;
            }

            // Shows the coin reward until the wallet records this achievement's award as claimed.
            if (!Wallet.ClaimedAward(newGoal.achievementID))
            {
                reward.text = "REWARD r" + newGoal.Coins.ToString();
            }
            else
            {
                reward.text = "REWARD CLAIMED!";
            }
        }

        SetDescriptionPositions();
    }

}
