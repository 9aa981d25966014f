using System.Xml.Serialization;
using UnityEngine;
using Dobble.Net;
namespace Dobble.WelviNor
{
	public class LoginParameter : NetParameter
	{
		public LoginParameter() : base()
		{
		}
		public string userName = string.Empty;
		public string password = string.Empty;
	}
	public class LoginResult : NetResult
	{
		public LoginResult() : base()
		{
		}
		public string accessToken
		{
			get;
			set;
		}
		/// <summary>
		/// An int count, unlike the long absolute stamp that AccessToken.expired compares against
		/// the clock.
		/// </summary>
		public int expiresIn
		{
			get;
			set;
		}
		/// <summary>
		/// The oAuth2 token type that can be used for more API calls.
		/// </summary>
		public string tokenType
		{
			get;
			set;
		}
		/// <summary>
		/// The oAuth2 requested scope.
		/// </summary>
		public string scope
		{
			get;
			set;
		}
		/// <summary>
		/// The oAuth2 refresh token that can be used to get access tokens.
		/// </summary>
		public string refreshToken
		{
			get;
			set;
		}
		/// <summary>
		/// Prints every token field, including the refresh token, in one multi-line string.
		/// </summary>
		public override string ToString()
		{
			return string.Format("AccessToken: {0}\n ExpiresIn: {1}\n TokenType: {2}\n Scope: {3} \n RefreshToken {4}", this.accessToken, this.expiresIn, this.tokenType, this.scope, this.refreshToken);
		}
	}
}
