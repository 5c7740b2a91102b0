// Stand-in for the maker's RegisterUtil licence library, which cannot be had.
// It always refuses: no key, file, setting or date makes CheckLience() answer true.
namespace RegisterUtil
{
    public class RegisterHelper
    {
        public RegisterHelper(string baseDirectory)
        {
        }

        public bool CheckLience()
        {
            return false;
        }
    }
}
