/*
 * Validates an email address held in the shared static Email property. When isForEnableButton is
 * true the text must be non-blank and match the pattern; otherwise non-blank text is enough.
 */
using System.Text.RegularExpressions;

namespace SmartRock.Utility
{
    public class EmailValidityHelper
    {
        public static string Email
        {
            get;set;
        }

        public static bool validateEmail(bool isForEnableButton)
        {
            if (isForEnableButton)
            {
                return Email != null && Email.Trim().Length > 0 && isEmailValid();
            }
            else 
            {
                if(Email != null && Email.Trim().Length > 0)
                {
                    return true;
                }

                return false;
            }
        }

        private static bool isEmailValid()
        {
            Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
            var match = regex.Match(Email);

            if (match.Success)
            {
                return true;
            }
            return false;
        }
    }
}
