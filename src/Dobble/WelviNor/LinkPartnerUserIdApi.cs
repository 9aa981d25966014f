/*
 * Request carrying a partner id, the user's id at that partner and an access token; its result
 * adds nothing to the base result.
 */
namespace Dobble.WelviNor
{
	public class LinkPartnerUserIdParameter : Dobble.Net.NetParameter
	{
		public LinkPartnerUserIdParameter() : base()
		{
		}
		public string partnerId = string.Empty;
		public string partnerUserId = string.Empty;
		public string accessToken = string.Empty;
	}
	public class LinkPartnerUserIdResult : Dobble.Net.NetResult
	{
		public LinkPartnerUserIdResult() : base()
		{
		}
	}
}
