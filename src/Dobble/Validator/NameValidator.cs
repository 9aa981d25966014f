namespace Dobble.Validator
{
    // A player name: not blank, no control characters, none of the abusive words.
    public class NameValidator : Validator
    {
        private readonly string _name;

        public NameValidator(string name)
        {
            _name = name;
        }

        public override bool Validates()
        {
            if (string.IsNullOrEmpty(_name) || _name.Trim().Length == 0)
            {
                return false;
            }
            foreach (char c in _name)
            {
                if (char.IsControl(c))
                {
                    return false;
                }
            }
            foreach (string word in AbusiveWordsManager.instance.words)
            {
                if (_name.ToLower().Contains(word))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
