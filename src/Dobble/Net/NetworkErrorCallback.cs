namespace Dobble.Net
{
    public delegate void NetworkErrorCallback<E>(E error);
}
