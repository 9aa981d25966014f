/*
 * Request and response types for account profile data and for partner-based lookups.
 * GetUserInfoResult holds the profile, including a list of partner ids, and prints it as one
 * labelled line per field. A separate request and result find a user through a partner id and that
 * partner's user id, and another request asks for profile data by user id. Every request carries
 * an access token, which like its other fields defaults to an empty string.
 */
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using Dobble.Net;
namespace Dobble.WelviNor
{
	public class GetUserInfoParameter : Dobble.Net.NetParameter
	{
		public GetUserInfoParameter() : base()
		{
		}
		public string accessToken = string.Empty;
	}
	public class GetUserInfoResult : Dobble.Net.NetResult
	{
		public GetUserInfoResult() : base()
		{
		}
		/// <summary>
		/// userId is an int here, while the request types in this file hold user ids as strings.
		/// </summary>
		public int userId
		{
			get;
			set;
		}
		public string userName
		{
			get;
			set;
		}
		public string country
		{
			get;
			set;
		}
		public bool emailValid
		{
			get;
			set;
		}
		public string language
		{
			get;
			set;
		}
		public string timeZone
		{
			get;
			set;
		}
		public int postedMsgCount
		{
			get;
			set;
		}
		public int lastPostId
		{
			get;
			set;
		}
		public string boardGames
		{
			get;
			set;
		}
		public string onlineGames
		{
			get;
			set;
		}
		public string avatar
		{
			get;
			set;
		}
		public string joinDateTS
		{
			get;
			set;
		}
		public string joinDate
		{
			get;
			set;
		}
		public string joinDateUTC
		{
			get;
			set;
		}
		public List<string> partnerIds
		{
			get;
			set;
		}
		/// <summary>
		/// Prints every property except boardGames and onlineGames, each on its own line, with the
		/// partner ids last.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("UserId: {0}\n", this.userId);
			stringBuilder.AppendFormat("userName: {0}\n", this.userName);
			stringBuilder.AppendFormat("country: {0}\n", this.country);
			stringBuilder.AppendFormat("emailValid: {0}\n", this.emailValid);
			stringBuilder.AppendFormat("language: {0}\n", this.language);
			stringBuilder.AppendFormat("timeZone: {0}\n", this.timeZone);
			stringBuilder.AppendFormat("postedMsgCount: {0}\n", this.postedMsgCount);
			stringBuilder.AppendFormat("lastPostId: {0}\n", this.lastPostId);
			stringBuilder.AppendFormat("avatar: {0}\n", this.avatar);
			stringBuilder.AppendFormat("joinDateTS: {0}\n", this.joinDateTS);
			stringBuilder.AppendFormat("joinDate: {0}\n", this.joinDate);
			stringBuilder.AppendFormat("joinDateUTC: {0}\n", this.joinDateUTC);
			stringBuilder.Append("PartnerIds: ");
			// A null list leaves the label alone; otherwise each id is followed by a space, so ids
			// a and b give "PartnerIds: a b " with a trailing space.
			if (this.partnerIds != null)
			{
				for (int i = 0; i < this.partnerIds.Count; i++)
				{
					stringBuilder.Append(this.partnerIds[i]);
					stringBuilder.Append(" ");
				}
			}
			return stringBuilder.ToString();
		}
	}
	public class GetUserByParterUserIdParameter : Dobble.Net.NetParameter
	{
		public GetUserByParterUserIdParameter() : base()
		{
		}
		public string partnerId = string.Empty;
		public string partnerUserId = string.Empty;
		public string accessToken = string.Empty;
	}
	public class GetUserByParterUserIdResult : Dobble.Net.NetResult
	{
		/// <summary>
		/// Unlike the other results, user is a public field rather than a property, and ToString
		/// below falls back to a marker when it is null.
		/// </summary>
		public User user;
		public GetUserByParterUserIdResult() : base()
		{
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
	/// Get userinfo by user id
	/// </summary>
	public class GetUserInfoByUserIdParameter : Dobble.Net.NetParameter
	{
		public GetUserInfoByUserIdParameter() : base()
		{
		}
		public string userId = string.Empty;
		public string accessToken = string.Empty;
	}
}
