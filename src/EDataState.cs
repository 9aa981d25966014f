public enum EDataState
{
    LOADING,
    READY_TO_SHOW,
}
