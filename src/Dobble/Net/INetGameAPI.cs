namespace Dobble.Net
{
    public interface INetGameAPI<P, R, E>
    {
        AsyncResult<P, R, E> Execute(P param);
    }
}
