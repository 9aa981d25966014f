// Stand-in for I2 Localization (namespace I2.Loc): the game names the namespace in one using line
// (DailyMissonController.cs) and calls nothing from it; its texts come from the game's own LocalizationManager.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
    }
}
