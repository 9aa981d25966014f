// The buttons of a MessageBox; an MBType is the sum of the buttons it shows.
public enum MBButton
{
    Close = 1,
    Option1 = 2,
    Option2 = 4,
    Option3 = 8,
    MB_BTN_CANCEL = Option2,
}
