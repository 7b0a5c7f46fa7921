/*
 * Initializes the sibling LYViewport component once, during Awake.
 */
using UnityEngine;

public class TrialBattleLYViewPortInit : MonoBehaviour
{

    void Awake()
    {
        GetComponent<LYViewport>().Init();
    }

    void Update()
    {

    }

}
