public enum MBType
{
    OK = MBButton.Option1,
    YesNo = MBButton.Option1 | MBButton.Option2,
}
