// Stand-in for the MiniJSON namespace: the game only names it in a using line (UIDialogLoginPrompt.cs)
// and calls nothing from it; its JSON work is HSMiniJSON.Json.
namespace MiniJSON
{
    public static class Json
    {
    }
}
