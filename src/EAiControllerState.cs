public enum EAiControllerState
{
    initial,
    runing,
    pausing,
    free,
}
