/*
 * Forwards each OnGUI call to the Reporter on the same object, which does the drawing.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
    Reporter reporter;
    void Awake()
    {
        reporter = this.gameObject.GetComponent<Reporter>();
    }
    void OnGUI()
    {
        reporter.OnGUIDraw();
    }
}
