public enum EAIDialogAction
{
    trick,
}
