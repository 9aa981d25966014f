public interface IGetResourceFileResult
{
    bool finished { get; }
}
