/*
 * Waits one frame after start, then has Player.Instance fit this object's camera; an object with
 * no Camera is destroyed instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraRectController : MonoBehaviour {

    private Camera camera;

    // Use this for initialization
    void Start () {
        camera = gameObject.GetComponent<Camera>();
        if (camera == null)
            Destroy(this.gameObject);
        else
            StartCoroutine(Set());
    }

    IEnumerator Set()
    {
        yield return null;
        if (Player.Instance.isiPad)
        {
            Player.Instance.FitCamera(camera);
        }
        Player.Instance.FitCamera(camera);
    }
}
