/*
 * An exception for failed HTTP requests that carries a pgeuy status and an optional pdoqp response
 * on top of Rebex's NetworkSessionException. The status is stored in the exception's Data
 * dictionary and the response in a field. Every internal constructor chains into the four-argument
 * one, which also maps the status to the base Status.
 */
using System;
using System.Runtime.Serialization;
using Rebex.Net;

namespace hqclv
{
	[Serializable]
	internal class HttpException: Rebex.Net.NetworkSessionException
	{
		internal const string HttpStatusKey = "HttpStatus";
		/// <summary>
		/// Marked NonSerialized, so after deserialization Response is null, while the status still
		/// travels with Data.
		/// </summary>
		[NonSerialized]
		readonly pdoqp response = null;

		/// <summary>
		/// Gets status of an failed HTTP request.
		/// </summary>
		public pgeuy HttpStatus
		{
			// Falls back to pgeuy.dpcba when Data has no entry under the key or holds a value of
			// another type.
			get { return Data[HttpStatusKey] as pgeuy? ?? pgeuy.dpcba; }
			private set { Data[HttpStatusKey] = value; }
		}

		public pdoqp Response
		{
			get { return response; }
		}

		internal HttpException(string message, pgeuy status):
			this(message, status, (pdoqp)null, null)
		{
		}

		internal HttpException(string message, pgeuy status, pdoqp response):
			this(message, status, response, null)
		{
		}

		internal HttpException(string message, pgeuy status, Exception innerException) :
			this(message, status, null, innerException)
		{
		}

		internal HttpException(string message, pgeuy status, pdoqp response, Exception innerException) :
			base(message, innerException)
		{
			HttpStatus = status;
			this.response = response;
			// The base Status is set from the mapping below, so both status views stay in step.
			Status = ToNetworkStatus(status);
		}

		/// <summary>
		/// Deserialization constructor; it restores only base state, which includes Data and
		/// therefore HttpStatus.
		/// </summary>
		public HttpException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
		}

		static Rebex.Net.NetworkSessionExceptionStatus ToNetworkStatus(pgeuy status)
		{
			switch (status)
			{
				case pgeuy.oezsy: return Rebex.Net.NetworkSessionExceptionStatus.SocketError;
				case pgeuy.pvmpt: return Rebex.Net.NetworkSessionExceptionStatus.SocketError;
				case pgeuy.moxdg: return Rebex.Net.NetworkSessionExceptionStatus.OperationAborted;
				case pgeuy.quvvs: return Rebex.Net.NetworkSessionExceptionStatus.ProtocolError;
				case pgeuy.wfwhx: return Rebex.Net.NetworkSessionExceptionStatus.ConnectionClosed;
				case pgeuy.skwjh: return Rebex.Net.NetworkSessionExceptionStatus.ServerProtocolViolation;
				case pgeuy.ungvh: return Rebex.Net.NetworkSessionExceptionStatus.Timeout;
				case pgeuy.dpcba: return Rebex.Net.NetworkSessionExceptionStatus.UnclassifiableError;
				// Any other value gets the same result as dpcba.
				default: return Rebex.Net.NetworkSessionExceptionStatus.UnclassifiableError;
			}
		}
	}
}
