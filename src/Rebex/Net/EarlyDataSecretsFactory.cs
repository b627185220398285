using System.Collections.Generic;
using System.Linq;
using Rebex.Security.Cryptography;

namespace Rebex.Net
{
	/// <summary>
	/// Computes early secrets and PSK binders for the tickets offered in a ClientHello.
	/// </summary>
	internal static class EarlyDataSecretsFactory
	{
		/// <summary>
		/// Computes early secrets for all tickets and adds their binders to a new ClientHelloMessage
		/// </summary>
		/// <param name="partialClientHelloMessage">ClientHello without final binders</param>
		/// <param name="handshakeContext">Context of the running client handshake</param>
		/// <param name="tickets">Tickets offered to the server</param>
		/// <param name="pskIdentities">PSK identities of the offered tickets</param>
		/// <param name="ticketSecretsProvider">Computes early secrets of the tickets</param>
		/// <param name="binderComputer">Computes PSK binders</param>
		/// <returns>Result with new ClientHelloMessage and list of tickets with computed early secrets</returns>
		public static Result<EarlyDataSecretsFactoryResult> LoadAndEnhancePartialClientHelloMessageWithEarlySecrets(ClientHelloMessage partialClientHelloMessage, ClientHandshakeContext handshakeContext, IEnumerable<StoredSessionTicket> tickets, ReadOnlyArray<PskIdentity> pskIdentities, ITicketSecretsProvider ticketSecretsProvider, IPskBinderComputer binderComputer)
		{
			// Early secrets are computed with an empty transcript prefix and the handshake's
			// current time, so ticket ages and secrets reflect the moment the ClientHello is
			// built.
			var ticketsWithEarlySecrets = ticketSecretsProvider.ComputeEarlySecrets(tickets, ReadOnlyArray<byte>.Empty, handshakeContext.GetCurrentTime());
			// The same empty prefix is passed here, so the binders cover only the partial
			// ClientHello transcript, as in a first ClientHello with no earlier messages.
			var newClientHelloMessage = CreateClientHelloMessageWithBinders(partialClientHelloMessage, ticketsWithEarlySecrets, pskIdentities, ReadOnlyArray<byte>.Empty, binderComputer);

			// A failed Result passes through unchanged; the result object is built only when the
			// binders were added successfully.
			return ResultExtensions.Map(newClientHelloMessage, message => new EarlyDataSecretsFactoryResult(message, ticketsWithEarlySecrets));
		}

		/// <summary>
		/// Computes a binder for each ticket over the partial ClientHello transcript and adds them to a new ClientHelloMessage.
		/// </summary>
		/// <param name="partialClientHelloMessage">ClientHello without final binders</param>
		/// <param name="ticketsWithEarlySecrets">Tickets with computed early secrets</param>
		/// <param name="pskIdentities">PSK identities of the offered tickets</param>
		/// <param name="transcriptPrefix">Bytes preceding the ClientHello in the transcript</param>
		/// <param name="binderComputer">Computes PSK binders</param>
		/// <returns>ClientHelloMessage with the computed binders</returns>
		public static Result<ClientHelloMessage> CreateClientHelloMessageWithBinders(ClientHelloMessage partialClientHelloMessage, IEnumerable<TicketWithEarlySecrets> ticketsWithEarlySecrets, ReadOnlyArray<PskIdentity> pskIdentities, ReadOnlyArray<byte> transcriptPrefix, IPskBinderComputer binderComputer)
		{
			// The binder transcript is the prefix followed by the partial ClientHello; with an
			// empty prefix it is just the partial ClientHello.
			var transcript = ReadOnlyArrayHelper.Concat<byte>(transcriptPrefix, partialClientHelloMessage.PartialTranscript);

			// Each binder uses the ticket's own resumption binder key and hash algorithm, so
			// tickets with different hash algorithms get binders of different lengths.
			var binderKeys = ticketsWithEarlySecrets.Select(ticket => new Pair<Secret, HashingAlgorithmId>(ticket.EarlySecrets.ResumptionBinder.Key, ticket.HashAlgorithm));
			// ToArray forces evaluation here, so binders are computed once and in ticket order;
			// that order must match the order of pskIdentities.
			var binders = binderKeys.Select(key => binderComputer.ComputeBinder((BinderKey)key.First, transcript, key.Second)).ToArray();

			// Identities and binders are paired by position, so both sequences must hold the same
			// tickets in the same order.
			var extension = new PreSharedKeyExtension(new OfferedPsks(pskIdentities, (ReadOnlyArray<PskBinderEntry>)binders));
			return (Result<ClientHelloMessage>)partialClientHelloMessage.WithExtension(extension);
		}

		/// <summary>
		/// Creates a pre-shared key extension with the identities of the given tickets and binders of the final size.
		/// </summary>
		/// <param name="tickets">Tickets offered to the server</param>
		/// <returns>Pre-shared key extension</returns>
		public static PreSharedKeyExtension CreateDummyPreSharedKeyExtension(IEnumerable<StoredSessionTicket> tickets)
		{
			// Identities are built from the same ticket sequence as the binders below, which keeps
			// both lists aligned by position.
			var identities = tickets.Select(ticket => new PskIdentity(ticket.Message.Ticket, ticket.ObfuscatedAge)).ToArray();
			// Each placeholder binder is zero-filled at the ticket suite's hash length, so the
			// extension already has its final size before the real binders replace it.
			var binders = tickets.Select(ticket => new PskBinderEntry(ByteArrays.CreateZeroed(ticket.CipherSuite.HashLength))).ToArray();

			// The tickets sequence is enumerated twice above, so it should be a collection that
			// gives the same items in the same order each time.
			return new PreSharedKeyExtension(new OfferedPsks((ReadOnlyArray<PskIdentity>)identities, (ReadOnlyArray<PskBinderEntry>)binders), true);
		}
	}
}
