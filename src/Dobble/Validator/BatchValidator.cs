namespace Dobble.Validator
{
    // Passes when every one of its validators passes.
    public class BatchValidator : Validator
    {
        private readonly Validator[] _validators;

        public BatchValidator(Validator[] validators)
        {
            _validators = validators;
        }

        public override bool Validates()
        {
            foreach (Validator validator in _validators)
            {
                if (!validator.Validates())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
