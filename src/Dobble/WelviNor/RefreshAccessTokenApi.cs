/*
 * Request and response for the refresh call: the request sends only a refresh token, with no
 * access token, and the response returns an access token, its lifetime and a refresh token.
 */
namespace Dobble.WelviNor
{
	public class RefreshAccessTokenParameter : Dobble.Net.NetParameter
	{
		public RefreshAccessTokenParameter() : base()
		{
		}
		public string refreshToken = string.Empty;
	}
	public class RefreshAccessTokenResult : Dobble.Net.NetResult
	{
		public RefreshAccessTokenResult() : base()
		{
		}
		public string accessToken
		{
			get;
			set;
		}
		public int expiresIn
		{
			get;
			set;
		}
		public string refreshToken
		{
			get;
			set;
		}
		public override string ToString()
		{
			return string.Format("AccessToken: {0}\n ExpiresIn: {1}\n RefreshToken {2}", this.accessToken, this.expiresIn, this.refreshToken);
		}
	}
}
