/*
 * Starts a new NetHttp.SendRequest coroutine every frame and can stop them all.
 */
using UnityEngine;
using LitJson;



public class NetHttpHelper :MonoBehaviour
{
    private void Update()
    {
        StartCoroutine(NetHttp.SendRequest());
    }

    public void StopAll()
    {
        StopAllCoroutines();
    }
}
