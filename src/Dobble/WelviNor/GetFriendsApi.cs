/*
 * Request and response types for fetching a friend list: the request carries only an access token,
 * and the response holds a list of User entries that it can print for debugging.
 */
using System.Text;
using System.Collections.Generic;
namespace Dobble.WelviNor
{
	public class GetFriendsParameter : Dobble.Net.NetParameter
	{
		public GetFriendsParameter() : base()
		{
		}
		public string accessToken = string.Empty;
	}
	public class GetFriendsResult : Dobble.Net.NetResult
	{
		public GetFriendsResult() : base()
		{
		}
		public List<User> friends
		{
			get;
			set;
		}
		public override string ToString()
		{
			// Null and empty lists give the same text, which also keeps the loop below from
			// running on a null list.
			if (this.friends == null || this.friends.Count == 0)
			{
				return "No friends";
			}
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < this.friends.Count; i++)
			{
				stringBuilder.AppendFormat("[UserId: {0}, UserName: {1}, UserToken: {2}]\n", this.friends[i].userid, this.friends[i].username, this.friends[i].token);
			}
			return stringBuilder.ToString();
		}
	}
}
