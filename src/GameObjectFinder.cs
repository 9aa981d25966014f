using UnityEngine;

// Finds a scene object by its path from the root ("UIManager/TutorialPanel/..."), inactive ones too when asked.
public static class GameObjectFinder
{
    public static GameObject Find(string path, bool includeInactive)
    {
        int slash = path.IndexOf('/');
        GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
        if (root == null || slash < 0)
        {
            return root;
        }
        Transform target = root.transform.Find(path.Substring(slash + 1));
        if (target == null || (!includeInactive && !target.gameObject.activeInHierarchy))
        {
            return null;
        }
        return target.gameObject;
    }
}
