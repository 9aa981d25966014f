// Yields until a dialog button is clicked.
public class AsyncDialogResult : AsyncHandle
{
    public MBButton clicked
    {
        get { return (MBButton)data; }
        set
        {
            data = value;
            finished = true;
        }
    }
}
