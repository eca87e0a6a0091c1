using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Tracks whether the user is dragging, so automatic behaviour can pause. isAuto becomes false on
/// drag start and true again 3 seconds after the drag ends.
/// </summary>
public class JudgeDrag : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IEndDragHandler
{
    public bool isAuto = true;

    public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // A timer left from an earlier drag must not resume automatic behaviour during this one.
        StopAllCoroutines();
        isAuto = false;
    }

    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        StartCoroutine(WaitSomeSeconds());
    }

    IEnumerator WaitSomeSeconds()
    {
        yield return new WaitForSeconds(3);
        isAuto = true;
    }
}
