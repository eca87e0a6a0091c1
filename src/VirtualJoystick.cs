using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen joystick. InputVector is x = horizontal, z = vertical, length at most 1, and zero
/// while the stick is not held.
/// </summary>
public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField] private Image bgImg;        //底盘
    [SerializeField] private Image joystickImg;  //摇杆
    private Vector3 inputVector;

    public Vector3 InputVector
    {
        get { return inputVector; }
    }

    public virtual void OnDrag(PointerEventData ped)
    {
        // On a screen-space overlay canvas the base's position is its centre in screen pixels, so
        // the finger's offset divided by the size is -0.5..0.5 on each axis, doubled to -1..1.
        Vector2 pos = ped.position - (Vector2)bgImg.rectTransform.position;
        pos.x = pos.x / bgImg.rectTransform.sizeDelta.x;
        pos.y = pos.y / bgImg.rectTransform.sizeDelta.y;
        inputVector = new Vector3(pos.x * 2, 0, pos.y * 2);
        inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;

        // The knob follows the finger, up to a third of the base size from the centre.
        joystickImg.rectTransform.anchoredPosition = new Vector2(inputVector.x * (bgImg.rectTransform.sizeDelta.x / 3), inputVector.z * (bgImg.rectTransform.sizeDelta.y / 3));
    }

    public virtual void OnPointerDown(PointerEventData ped)
    {
        OnDrag(ped);
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        inputVector = Vector3.zero;
        joystickImg.rectTransform.anchoredPosition = Vector2.zero;
    }
}
