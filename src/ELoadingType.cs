// How the arena's loading screen is driven: DelayAdBattle waits for the arena's server calls after a match.
public enum ELoadingType
{
    DelayAdBattle,
}
