// Stand-in for the logs-viewer asset's Reporter (its in-game log window is not rebuilt).
using UnityEngine;

public class Reporter : MonoBehaviour
{
    /// <summary>Called by ReporterGUI every OnGUI; draws nothing.</summary>
    public void OnGUIDraw()
    {
    }
}
