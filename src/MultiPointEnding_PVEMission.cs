// The combo ending of a PVE mission.
public class MultiPointEnding_PVEMission : MultiPointEnding
{
}
