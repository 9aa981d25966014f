/*
 * Request and response types for looking up one user by id, by name or by email, where each
 * request pairs its key with an access token. Every result holds a single User and prints its id,
 * name and token, or a fixed marker when no user is set. GetUserResult repeats that result shape
 * on its own.
 */
namespace Dobble.WelviNor
{
	public class GetUserByUserIdParameter : Dobble.Net.NetParameter
	{
		public GetUserByUserIdParameter() : base()
		{
		}
		/// <summary>
		/// Key and token default to empty strings, so an unfilled request carries empty values
		/// rather than null.
		/// </summary>
		public string userId = string.Empty;
		public string accessToken = string.Empty;
	}
	public class GetUserByUserIdResult : Dobble.Net.NetResult
	{
		public GetUserByUserIdResult() : base()
		{
		}
		public User user
		{
			get;
			set;
		}
		public override string ToString()
		{
			// Returning the marker here keeps the format call below from dereferencing a null
			// user.
			if (this.user == null)
			{
				return "User == null";
			}
			return string.Format("UserId: {0}\n UserName: {1}\n UserToken: {2}", this.user.userid, this.user.username, this.user.token);
		}
	}
	public class GetUserByUserNameParameter : Dobble.Net.NetParameter
	{
		public GetUserByUserNameParameter() : base()
		{
		}
		public string userName = string.Empty;
		public string accessToken = string.Empty;
	}
	public class GetUserByUserNameResult : Dobble.Net.NetResult
	{
		public GetUserByUserNameResult() : base()
		{
		}
		public User user
		{
			get;
			set;
		}
		public override string ToString()
		{
			if (this.user == null)
			{
				return "User == null";
			}
			return string.Format("UserId: {0}\n UserName: {1}\n UserToken: {2}", this.user.userid, this.user.username, this.user.token);
		}
	}
	public class GetUserByUserEmailParameter : Dobble.Net.NetParameter
	{
		public GetUserByUserEmailParameter() : base()
		{
		}
		public string email = string.Empty;
		public string accessToken = string.Empty;
	}
	public class GetUserByUserEmailResult : Dobble.Net.NetResult
	{
		public GetUserByUserEmailResult() : base()
		{
		}
		public User user
		{
			get;
			set;
		}
		public override string ToString()
		{
			if (this.user == null)
			{
				return "User == null";
			}
			return string.Format("UserId: {0}\n UserName: {1}\n UserToken: {2}", this.user.userid, this.user.username, this.user.token);
		}
	}
	/// <summary>
	/// Same layout and ToString as the lookup results above.
	/// </summary>
	public class GetUserResult : Dobble.Net.NetResult
	{
		public GetUserResult() : base()
		{
		}
		public User user
		{
			get;
			set;
		}
		public override string ToString()
		{
			if (this.user == null)
			{
				return "User == null";
			}
			return string.Format("UserId: {0}\n UserName: {1}\n UserToken: {2}", this.user.userid, this.user.username, this.user.token);
		}
	}
}
