// A stand-in for the Unity engine, which cannot run here: behaviours, coroutines and a small frame
// loop of its own that runs at a fixed Time.deltaTime.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class MonoBehaviour : Component
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        Coroutine coroutine = new Coroutine { owner = this, routine = routine };
        EngineLoop.coroutines.Add(coroutine);
        coroutine.Resume();
        return coroutine;
    }

    /// <summary>
    /// A null routine stops every routine started on this behaviour.
    /// </summary>
    public void StopCoroutine(IEnumerator routine)
    {
        foreach (Coroutine coroutine in EngineLoop.coroutines)
        {
            if (coroutine.owner == this && (routine == null || coroutine.routine == routine))
            {
                coroutine.stopped = true;
            }
        }
    }

    public void StopAllCoroutines()
    {
        StopCoroutine(null);
    }
}

/// <summary>
/// A routine runs up to its next yield each time it is resumed: null or any other value waits
/// one frame, WaitForSeconds waits game time, a Coroutine waits until that routine has run to
/// its end. A stopped routine never resumes.
/// </summary>
public class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool stopped;
    internal bool done;
    internal int frame;
    internal float wakeTime;
    internal Coroutine waitingOn;
    private List<Coroutine> waiters = new List<Coroutine>();

    internal void Resume()
    {
        while (!stopped && !done)
        {
            frame = EngineLoop.frame;
            if (!routine.MoveNext())
            {
                done = true;
                foreach (Coroutine waiter in waiters)
                {
                    waiter.waitingOn = null;
                    waiter.Resume();
                }
                return;
            }
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            wakeTime = wait == null ? 0 : EngineLoop.time + wait.seconds;
            waitingOn = routine.Current as Coroutine;
            if (waitingOn == null)
            {
                return;
            }
            if (!waitingOn.done)
            {
                waitingOn.waiters.Add(this);
                return;
            }
            waitingOn = null;
        }
    }
}

public class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

public static class Time
{
    public static readonly float deltaTime = 0.02f;
}

/// <summary>
/// The engine's frame loop: each frame runs the pending Starts, then every coroutine that is due.
/// </summary>
public static class EngineLoop
{
    internal static List<Coroutine> coroutines = new List<Coroutine>();
    private static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
    internal static int frame;
    internal static float time;

    /// <summary>
    /// True while any coroutine has not yet run to its end or been stopped.
    /// </summary>
    public static bool busy
    {
        get { return coroutines.Exists(coroutine => !coroutine.done && !coroutine.stopped); }
    }

    internal static void Awake(MonoBehaviour behaviour)
    {
        Call(behaviour, "Awake");
        pendingStarts.Add(behaviour);
    }

    public static void RunFrame()
    {
        frame++;
        time += Time.deltaTime;
        List<MonoBehaviour> starting = pendingStarts;
        pendingStarts = new List<MonoBehaviour>();
        foreach (MonoBehaviour behaviour in starting)
        {
            Call(behaviour, "Start");
        }
        coroutines.RemoveAll(coroutine => coroutine.done || coroutine.stopped);
        foreach (Coroutine coroutine in coroutines.ToArray())
        {
            if (coroutine.waitingOn == null && coroutine.frame < frame && coroutine.wakeTime <= time)
            {
                coroutine.Resume();
            }
        }
    }

    private static void Call(MonoBehaviour behaviour, string method)
    {
        MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (info != null)
        {
            info.Invoke(behaviour, null);
        }
    }
}
