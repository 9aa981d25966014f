namespace Dobble.Net
{
    public delegate void NetResultCallback<R>(R result);
}
