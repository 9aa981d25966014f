using UnityEngine;

// A symbol of an AI PVP battle (prefab "Prefabs/symbol_AiPVP"): it may be hidden on its way to a card, where symbolRealPos keeps its place.
public class Symbol_AiPVP : Symbol
{
    public Vector2 symbolRealPos = new Vector2(-100f, -100f);

    private bool isClickable = true;
    public bool IsClickable
    {
        get { return isClickable; }
        set { isClickable = value; }
    }

    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (isClickable)
        {
            base.OnPointerDown(eventData);
        }
    }
}
