// The cards' state handed to the AI after each change on the table.
public class AiUpdateInfo
{
    public bool isAiEliminate;
    public bool isContainTrickSymbol;
    public CardDataAvator oppoCardData;
    public CardDataAvator playerCardData;
    public EliminationInfo eliminationInfo;
}
