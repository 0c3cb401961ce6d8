/*
 * Runs each submitted enumerator to its end on a new thread of its own. The shared list holds an
 * enumerator only while its thread runs, and adding and removing both take the list's lock.
 */
using System.Collections.Generic;
using System.Collections;
using System.Threading;

/**
Control background job to not use StartCoroutine
 */
public static class BackgroundWorker
{
    static List<IEnumerator> sInterator = new List<IEnumerator>();
    
    public static void SpawnJob(IEnumerator jobs)
    {
        lock (sInterator)
        {
            sInterator.Add(jobs);
            Thread t = new Thread(InternalSpawnThread);
            t.Start(jobs);
        }

    }

    // Thread
    static void InternalSpawnThread(object param)
    {
        // A parameter that is not an IEnumerator ends the thread without doing any work.
        IEnumerator jobs = param as IEnumerator;
        if (jobs == null)
            return;
        while (jobs.MoveNext()) ;
        lock (sInterator)
        {
            sInterator.Remove(jobs);
        }
    }
}
