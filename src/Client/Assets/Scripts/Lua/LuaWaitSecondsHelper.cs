/*
 * Unity component that drives LuaWaitSeconds: it polls CheckWait every fifth frame and, on
 * request, once more at the end of the current frame.
 */
using UnityEngine;


using System.Collections;



public class LuaWaitSecondsHelper : MonoBehaviour

{

    void Update()

    {

        if(Time.frameCount%5 == 0)

            LuaWaitSeconds.CheckWait();

    }



    public void CheckForEndOfFrame()

    {

        StartCoroutine(CheckEndOfFrame());

    }



    IEnumerator CheckEndOfFrame()

    {

        yield return new WaitForEndOfFrame();

        LuaWaitSeconds.CheckWait();

    }

}
