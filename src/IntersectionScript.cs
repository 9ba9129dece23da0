/*
 * Runs a traffic-light cycle for one intersection. Awake sets every semaphore to red; Update
 * starts a coroutine whenever none is running, and each run turns one combination of semaphores
 * green, then yellow, then red before advancing to the next. After the last combination an extra
 * all-red pause of redTime seconds follows before the cycle restarts. Example: combinations [0,2]
 * and [1,3] with times 10, 3, 2 give [0,2] green 10 s and yellow 3 s, then [1,3] likewise, then 2
 * s of all red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class IntersectionScript : MonoBehaviour
{

    public List<Semaphore> semaphores = new List<Semaphore>();
    public List<Combination> combinations = new List<Combination>();
    public int greenTime;
    public int yellowTime;
    public int redTime;

    /// <summary>
    /// Guards against starting a second cycle while one is running.
    /// </summary>
    private bool isInCoroutine;
    private int indexCombination;
    void Awake()
    {
        foreach (Semaphore sem in semaphores)
        {
            sem.Init();
        }
        isInCoroutine = false;
        indexCombination = 0;
    }

    void Update()
    {
        if (!isInCoroutine && semaphores.Count > 0)
        {
            isInCoroutine = true;
            StartCoroutine(Semaphore_Time());
        }
    }

    IEnumerator Semaphore_Time()
    {
        foreach (int index in combinations[indexCombination].combination)
        {
            semaphores[index].Set_Green_On();
        }
        yield return new WaitForSeconds(greenTime);
        foreach (int index in combinations[indexCombination].combination)
        {
            semaphores[index].Set_Yellow_On();
        }
        yield return new WaitForSeconds(yellowTime);
        foreach (int index in combinations[indexCombination].combination)
        {
            semaphores[index].Set_Red_On();
        }
        indexCombination++;
        // Wrapping to the first combination adds the all-red pause only at the end of the full
        // cycle.
        if (indexCombination == combinations.Count)
        {
            indexCombination = 0;
            yield return new WaitForSeconds(redTime);
        }
        isInCoroutine = false;

    }

}
