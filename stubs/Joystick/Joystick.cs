// Stand-in for the on-screen joystick asset's base class (not available here): a press sets the centre,
// a drag gives Direction = (pointer - press point) / HandleRange clamped to length 1, a release zeroes it.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>Drag distance in pixels that gives a full-length direction.</summary>
    public float HandleRange = 100;
    public float DirectValueSensitivity = 1;
    Vector2 pressPoint, input;

    public Vector2 Direction => input;

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        pressPoint = eventData.position;
        input = Vector2.zero;
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        var d = (eventData.position - pressPoint) / HandleRange;
        input = d.magnitude > 1 ? d.normalized : d;
    }

    public virtual void OnPointerUp(PointerEventData eventData) => input = Vector2.zero;
}
