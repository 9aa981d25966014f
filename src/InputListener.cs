using UnityEngine;
using UnityEngine.EventSystems;

// Passes clicks on its object to onPointerClick (the listener itself is the sender).
public class InputListener : MonoBehaviour, IPointerClickHandler
{
    public Callback<object, PointerEventData> onPointerClick;

    public static InputListener Get(GameObject go)
    {
        return go.GetOrAddComponent<InputListener>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onPointerClick != null)
        {
            onPointerClick(this, eventData);
        }
    }
}
