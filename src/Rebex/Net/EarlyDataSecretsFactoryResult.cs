using System;
using System.Collections.Generic;

namespace Rebex.Net
{
	/// <summary>
	/// Initialization helper for early-data exchange sent by the client. 
	/// Contains the list of client tickets with computed early secrets and the new ClientHello to be sent to the server.
	/// </summary>
	internal class EarlyDataSecretsFactoryResult
	{
		public ClientHelloMessage NewClientHelloMessage { get; private set; }

		public IEnumerable<TicketWithEarlySecrets> TicketsWithEarlySecrets { get; private set; }

		public EarlyDataSecretsFactoryResult(ClientHelloMessage newClientHelloMessage, IEnumerable<TicketWithEarlySecrets> ticketsWithEarlySecrets)
		{
			// Both values are required; a null here means the caller never produced a message or a
			// ticket list.
			if (newClientHelloMessage == null) throw new ArgumentNullException(nameof(newClientHelloMessage));
			if (ticketsWithEarlySecrets == null) throw new ArgumentNullException(nameof(ticketsWithEarlySecrets));

			NewClientHelloMessage = newClientHelloMessage;
			// The sequence is stored as given, without being copied or enumerated.
			TicketsWithEarlySecrets = ticketsWithEarlySecrets;
		}
	}
}
