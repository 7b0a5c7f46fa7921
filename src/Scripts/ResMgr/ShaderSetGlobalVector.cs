using UnityEngine;

// Scene-light component of the battle scenes: low devices switch it off (ResMgr.LoadScene);
// skill shows make it follow game time rather than real time.
public class ShaderSetGlobalVector : MonoBehaviour
{
    public bool use_real_time = true;
}
