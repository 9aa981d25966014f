// The combo ending of an event battle.
public class MultiPointEnding_Event : MultiPointEnding
{
}
