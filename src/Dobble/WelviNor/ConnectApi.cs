/*
 * Request and response types for a connect call: the request adds no fields to its base, and the
 * response carries an access token with its lifetime.
 */
using System.Xml.Serialization;
using UnityEngine;
using Dobble.Net;
namespace Dobble.WelviNor
{
	public class ConnectParameter : NetParameter
	{
		public ConnectParameter() : base()
		{
		}
	}
	public class ConnectResult : NetResult
	{
		public ConnectResult() : base()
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
		public override string ToString()
		{
			return string.Format("AccessToken: {0}\n ExpiresIn: {1}", this.accessToken, this.expiresIn);
		}
	}
}
