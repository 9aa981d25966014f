/*
 * Request carrying a partner id, the user's id at that partner and an access token; the result
 * adds no fields to the base result.
 */
namespace Dobble.WelviNor
{
	public class UnlinkPartnerUserIdParameter : Dobble.Net.NetParameter
	{
		public UnlinkPartnerUserIdParameter() : base()
		{
		}
		public string partnerId = string.Empty;
		public string partnerUserId = string.Empty;
		public string accessToken = string.Empty;
	}
	public class UnlinkPartnerUserIdResult : Dobble.Net.NetResult
	{
		public UnlinkPartnerUserIdResult() : base()
		{
		}
	}
}
