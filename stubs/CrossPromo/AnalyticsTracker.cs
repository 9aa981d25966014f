// Stand-in for Asmodee Digital's CrossPromo tracker (AsmodeeDigital.CrossPromo.Plugin.Tracker): the
// hook the game sets to hear the popups' events, and the event kinds; the stand-in's popups send none.
using System;

namespace AsmodeeDigital.CrossPromo.Plugin.Tracker
{
    public enum PopupType { NONE, MORE_GAMES, INTERSTITIAL, GAME_DETAILS }

    public enum ContextType { MORE_GAMES, INTERSTITIAL }

    public enum ActionType
    {
        CLICK_BACK, CLICK_GDP_BACK, CLICK_BOARD_GAME, CLICK_CLOSE, CLICK_FILTER_BOARD, CLICK_FILTER_FAMILY,
        CLICK_FILTER_FEATURED, CLICK_FILTER_GAMER, CLICK_GD_LEARN_MORE, CLICK_MORE_GAMES, CLICK_PLAY_NOW, CLICK_TILE
    }

    public enum SubUiType { BOARD_GAMES, FAMILY_GAMES, FEATURED_GAMES, GAMER_GAMES }

    public static class AnalyticsTracker
    {
        public static Action<PopupType, PopupType, ContextType, ActionType, SubUiType, string, bool, string, string> onLogEvent;
    }
}
