namespace Dobble.Validator
{
    // A check on a value the player typed.
    public abstract class Validator
    {
        public abstract bool Validates();
    }
}
