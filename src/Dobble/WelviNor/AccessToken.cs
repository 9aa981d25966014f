/*
 * Holds a user's credentials and access/refresh token pair, and derives expiry from a stored UTC
 * timestamp.
 */
namespace Dobble.WelviNor
{
	internal class AccessToken
	{
		public AccessToken()
		{
		}
		public string userid
		{
			get;
			set;
		}
		public string username
		{
			get;
			set;
		}
		public string password
		{
			get;
			set;
		}
		public string accessToken
		{
			get;
			set;
		}
		public string refreshToken
		{
			get;
			set;
		}
		public long expireTimeUTC
		{
			get;
			set;
		}
		public bool expired
		{
			get
			{
				// The comparison is strict, so a stamp equal to the current stamp does not yet
				// count as expired.
				return this.expireTimeUTC < TimeUtility.timeStampUTC;
			}
		}
	}
}
