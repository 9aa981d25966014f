/*
 * Sign-up request with email, login name, password and a newsletter flag that defaults to false;
 * the result returns a User.
 */
namespace Dobble.WelviNor
{
	public class SignUpParameter : Dobble.Net.NetParameter
	{
		public SignUpParameter() : base()
		{
		}
		public bool newsLetter;
		public string email = string.Empty;
		public string login_name = string.Empty;
		public string password = string.Empty;
	}
	public class SignUpResult : Dobble.Net.NetResult
	{
		public SignUpResult() : base()
		{
		}
		public User user
		{
			get;
			set;
		}
	}
}
