// Stand-in for Asmodee Digital's CrossPromo plugin view (AsmodeeDigital.CrossPromo.Plugin.View): the
// "more games" popups exist as blank objects; showing one only logs, no other game is promoted.
using UnityEngine;

namespace AsmodeeDigital.CrossPromo.Plugin.View
{
    public class CrossPromoView : MonoBehaviour
    {
        public class UI
        {
            public GameObject MoreGamesPopup;
            public GameObject GameDetailsPopup;
            public GameObject InterstitialPopup;
        }

        private static CrossPromoView s_instance;

        public UI ui { get; private set; }

        public static CrossPromoView Instance
        {
            get
            {
                if (s_instance == null)
                {
                    GameObject go = new GameObject("CrossPromoView");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<CrossPromoView>();
                    s_instance.ui = new UI
                    {
                        MoreGamesPopup = Popup("MoreGamesPopup", go),
                        GameDetailsPopup = Popup("GameDetailsPopup", go),
                        InterstitialPopup = Popup("InterstitialPopup", go)
                    };
                }
                return s_instance;
            }
        }

        private static GameObject Popup(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(false);
            return go;
        }

        public void ShowMoreGamesPopup()
        {
            Debug.Log("[CrossPromo] ShowMoreGamesPopup: no other games to show");
        }
    }
}
