namespace Dobble.WelviNor
{
    // A WelviNor (PlayReal) SDK error.
    public class Error
    {
        public string message = string.Empty;

        public override string ToString()
        {
            return message;
        }
    }
}
