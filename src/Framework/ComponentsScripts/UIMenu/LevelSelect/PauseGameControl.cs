using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A variable containing the number of times the game has been paused and can be unpaused just using the real opposite using basic math 
/// The time scale is stopped while paused and the sound can optionally be paused as well
/// </summary>
public class PauseGameControl : MonoBehaviour
{
    private int pauseCounter;
    private float timeScaleWhenPaused = 1f;

    void Awake()
    {
        Time.timeScale = 1f;
    }

    public void Pause(bool pause, bool pauseSound)
    {
        bool oldPaused = Paused;

        if (pause)
        {
            pauseCounter++;
        }
        else
        {
            pauseCounter--;
        }

        if (pauseCounter > 0 && !oldPaused)
        {
            timeScaleWhenPaused = Time.timeScale;

            Time.timeScale = 0f;

            if (pauseSound)
                AudioListener.pause = true;
        }
        else if (pauseCounter <= 0 && oldPaused)
        {
            Time.timeScale = timeScaleWhenPaused;
            
            AudioListener.pause = false;
        }
    }

    public void SetTimeScaleWhenPaused(float newTimeScaleWhenPaused)
    {
        timeScaleWhenPaused = newTimeScaleWhenPaused;
    }

    public bool Paused
    {
        get{ return pauseCounter > 0; }
    }

    void Update()
    {
        if (Paused)
        {
            //Mark all input as processed so we don't get double-touch input when pausing/unpausing.
            List<InputData> activeInputs = InputManager.inputData;

            for (int i = 0; i < activeInputs.Count; i++)
            {
                activeInputs[i].processed = true;
            }
        }
    }

    private void Pause()
    {
        Pause(true, true);
    }

    private void Pause(bool pauseSound)
    {
        Pause(true, pauseSound);
    }

    private void Unpause()
    {
        Pause(false, true);
    }
}
