/*
 * Drives one stage of a boss fight. Initialise adds a controller object to each kill goal's
 * listener array. StartPhase restarts the listed animations, adds the living goals to a count and
 * fires onPhaseBegin. Each ReportDead call lowers that count and fires onPhaseComplete once it
 * reaches zero. EndPhase despawns the animations and fires onPhaseEnd, and phaseActive is true
 * only from StartPhase until EndPhase.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossPhase : MonoBehaviour
{
    public InvokerComponent onPhaseBegin = null;
    public InvokerComponent onPhaseComplete = null;
    public InvokerComponent onPhaseEnd = null;

    public CharlieAnimation[] animatedPhaseComponents = null;
    public Health[] phaseKillGoals = null;
    public bool freezeProgress = true;

    private List<GameObject> killListeners = new List<GameObject>(5);
    private int goalsLeft = 0;

    private bool phaseActive = false;

    /// <summary>
    /// Must run before any goal can die, so the controller is among its listeners. The shared
    /// killListeners buffer is cleared for each goal, so each Health gets its own existing
    /// listeners plus the controller, and ToArray copies the buffer before it is reused.
    /// </summary>
    public void Initialise(GameObject controller)
    {
        for (int i = 0; i < phaseKillGoals.Length; i++)
        {
            Health health = phaseKillGoals[i];
            killListeners.Clear();
            if (health.killListeners != null)
            {
                killListeners.AddRange(health.killListeners);
            }
            killListeners.Add(controller);
            health.killListeners = killListeners.ToArray();
        }
    }

    public bool StartPhase()
    {
        if(animatedPhaseComponents != null)
        {
            for (int i = 0; i < animatedPhaseComponents.Length; i++)
            {
                CharlieAnimation component = animatedPhaseComponents[i];
                if (component != null)
                {
                    component.stopSpawn = false; //reset this incase it WAS set to true in a previous phase
                    component.StartSpawn();
                }
            }
        }
        //count up the amount we need to kill this phase
        if(phaseKillGoals != null)
        {
            // Null or already-dead goals are skipped, e.g. three goals with one dead add two to
            // goalsLeft.
            for (int i = 0; i < phaseKillGoals.Length; i++)
            {
                Health health = phaseKillGoals[i];
                if (health != null && health.Alive() == true)
                {
                    goalsLeft++;
                }
            }
        }

        if (onPhaseBegin != null)
        {
            onPhaseBegin.Fire();
        }
        phaseActive = true;
        return freezeProgress;
    }

    public void EndPhase()
    {
        if (animatedPhaseComponents != null)
        {
            for (int i = 0; i < animatedPhaseComponents.Length; i++)
            {
                CharlieAnimation component = animatedPhaseComponents[i];
                if (component != null)
                {
                    component.Despawn();
                }
            }
        }
        if (onPhaseEnd != null)
        {
            onPhaseEnd.Fire();
        }
        phaseActive = false;
    }

    public bool IsPhaseActive()
    {
        return phaseActive;
    }

    /// <summary>
    /// Called once per goal death. Returns true once goalsLeft is zero or below, e.g. with two
    /// goals the second call returns true, and onPhaseComplete fires on every such call.
    /// </summary>
    public bool ReportDead()
    {
        goalsLeft--;
        if (goalsLeft <= 0 && onPhaseComplete != null)
        {
            onPhaseComplete.Fire();
        }
        return goalsLeft <= 0;
    }
}
