/*
 * Base class for race controllers on the Photon matchmaker. The event override passes straight
 * through to the base class. Each coroutine is an empty hook that yields one frame and ends, and
 * subclasses can override it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BaseRaceController : PhotonMatchmakerBehaviour 
{
    protected override void OnMatchmakerEvent<T>(MatchmakerEventType e, T arg)
    {
        base.OnMatchmakerEvent(e, arg);
    }

    protected virtual IEnumerator UpdateLockTimer()
    {
        yield return null;
    }

    protected virtual IEnumerator HideCountDown()
    {
        yield return null;
    }

    protected virtual IEnumerator UpdateCountDown()
    {
        yield return null;
    }

    protected virtual IEnumerator UpdateLeaderboard()
    {
        yield return null;
    }
}
