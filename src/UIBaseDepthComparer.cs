using System.Collections.Generic;

// Orders forms from the bottom of the screen to the top: canvas sorting order, then place in the hierarchy.
public class UIBaseDepthComparer : IComparer<UIBase>
{
    public int Compare(UIBase x, UIBase y)
    {
        if (x == null || y == null)
        {
            return (x == null ? 0 : 1) - (y == null ? 0 : 1);
        }
        int xOrder = x.canvas != null ? x.canvas.sortingOrder : 0;
        int yOrder = y.canvas != null ? y.canvas.sortingOrder : 0;
        if (xOrder != yOrder)
        {
            return xOrder.CompareTo(yOrder);
        }
        for (int i = 0; i < x.path.Count && i < y.path.Count; i++)
        {
            if (x.path[i] != y.path[i])
            {
                return x.path[i].CompareTo(y.path[i]);
            }
        }
        return x.path.Count.CompareTo(y.path.Count);
    }
}
