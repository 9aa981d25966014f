// Stand-in for the CrossPromo plugin under its NordadexDigital namespaces, as LoginManager.Logout calls
// it: the view's logic can be disposed and the plugin's event manager cleared; both hold nothing.
namespace NordadexDigital.CrossPromo.Plugin.View
{
    public class CrossPromoView
    {
        private static CrossPromoView s_instance;

        public static CrossPromoView Instance
        {
            get
            {
                if (s_instance == null) s_instance = new CrossPromoView();
                return s_instance;
            }
        }

        public CrossPromoLogic CrossPromoLogic { get; } = new CrossPromoLogic();
    }

    public class CrossPromoLogic
    {
        public void Dispose()
        {
            UnityEngine.Debug.Log("[CrossPromo] logic disposed");
        }
    }
}

namespace NordadexDigital.Common.Plugin.Manager.Event
{
    public class EventManager
    {
        public static EventManager Instance { get; set; }
    }
}
