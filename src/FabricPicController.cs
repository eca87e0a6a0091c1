/*
 * Component exposing a single public Texture2D field to other code.
 */
using UnityEngine;
using UnityEngine.UI;


public class FabricPicController : MonoBehaviour
{

    public Texture2D luokou;
}
