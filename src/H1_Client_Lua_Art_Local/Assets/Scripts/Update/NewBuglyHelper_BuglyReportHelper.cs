using UnityEngine;

/// <summary>
/// Drains one queued exception every fifth frame, on the main thread.
/// </summary>
public class BuglyReportHelper : MonoBehaviour
{
    public BuglyReportHelper()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.frameCount % 5 == 0)
        {
            BuglyReportManager.ReportException();
        }
    }
}
