/*
 * Provides the replaceable services of a TLS 1.3 handshake and the code that resumes a session
 * from a ticket. TlsServices holds one optional replacement per service. Key derivation flows from
 * HkdfProvider to TicketSecretsProvider, which turns each stored ticket into its pre-shared key,
 * early secret and binder key. From there it reaches PskBinderComputer, which turns a binder key
 * and the ClientHello's partial transcript into binder bytes. BoundedSessionTicketStore keeps
 * tickets by id under one lock, evicting in order of first storage.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using hqclv;
using Rebex.Security.Cryptography;

namespace Rebex.Net
{
	/// <summary>
	/// Services that replace the built-in ones of a handshake; an empty option keeps the built-in one.
	/// </summary>
	internal class TlsServices
	{
		/// <summary>
		/// Every property gets its own empty option per instance, so nothing is shared between
		/// TlsServices objects until a caller assigns it.
		/// </summary>
		public Option<IRandomGenerator> RandomGenerator { get; set; } = new Option<IRandomGenerator>();
		public Option<ICryptoProvider> CryptoProvider { get; set; } = new Option<ICryptoProvider>();
		public Option<HkdfProvider> HkdfProvider { get; set; } = new Option<HkdfProvider>();
		public Option<IKeyAgreementProvider> KeyAgreementProvider { get; set; } = new Option<IKeyAgreementProvider>();
		public Option<IHandshakeSecretsProvider> HandshakeSecretsProvider { get; set; } = new Option<IHandshakeSecretsProvider>();
		public Option<IHelloExtensionsProvider> HelloExtensionsProvider { get; set; } = new Option<IHelloExtensionsProvider>();
		public Option<IClientAuthenticationHandler> ClientAuthenticationHandler { get; set; } = new Option<IClientAuthenticationHandler>();
		public Option<IServerAuthenticationHandler> ServerAuthenticationHandler { get; set; } = new Option<IServerAuthenticationHandler>();
		public Option<IServerCertificateVerifier> ServerCertificateVerifier { get; set; } = new Option<IServerCertificateVerifier>();
		public Option<IClientCertificateVerifier> ClientCertificateVerifier { get; set; } = new Option<IClientCertificateVerifier>();
		public Option<IClientHelloValidator> ClientHelloValidator { get; set; } = new Option<IClientHelloValidator>();
		public Option<IHandshakeMessageParser> MessageParser { get; set; } = new Option<IHandshakeMessageParser>();
		public Option<ITicketSecretsProvider> TicketSecretsProvider { get; set; } = new Option<ITicketSecretsProvider>();
		public Option<ISessionTicketStore> SessionTicketStore { get; set; } = new Option<ISessionTicketStore>();
		public Option<IPskBinderComputer> PskBinderComputer { get; set; } = new Option<IPskBinderComputer>();
		public Option<ITlsEventSink> EventSink { get; set; } = new Option<ITlsEventSink>();
	}

	internal interface IRandomGenerator : IDisposable { }
	internal interface ICryptoProvider : IDisposable { }
	internal interface IKeyAgreementProvider : IDisposable { }
	internal interface IHandshakeSecretsProvider : IDisposable { }
	internal interface IHelloExtensionsProvider : IDisposable { }
	internal interface IClientAuthenticationHandler : IDisposable { }
	internal interface IServerAuthenticationHandler : IDisposable { }
	internal interface IServerCertificateVerifier : IDisposable { }
	internal interface IClientCertificateVerifier : IDisposable { }
	internal interface IClientHelloValidator { }
	internal interface IHandshakeMessageParser { }
	internal interface ITlsEventSink { }

	internal interface ITicketSecretsProvider : IDisposable
	{
		IEnumerable<TicketWithEarlySecrets> ComputeEarlySecrets(IEnumerable<StoredSessionTicket> tickets, ReadOnlyArray<byte> transcriptPrefix, DateTime currentTime);
	}

	internal interface IPskBinderComputer : IDisposable
	{
		PskBinderEntry ComputeBinder(BinderKey binderKey, ReadOnlyArray<byte> transcript, HashingAlgorithmId hashAlgorithm);
	}

	internal class CryptoRandomGenerator : IRandomGenerator
	{
		public void Dispose() { }
	}

	internal class DefaultCryptoProvider : ICryptoProvider
	{
		public void Dispose() { }
	}

	internal class KeyAgreementProvider : IKeyAgreementProvider
	{
		public void Dispose() { }
	}

	internal class HandshakeSecretsProvider : IHandshakeSecretsProvider
	{
		public HandshakeSecretsProvider(IRandomGenerator randomGenerator, HkdfProvider hkdfProvider, ICryptoProvider cryptoProvider, IKeyAgreementProvider keyAgreementProvider)
		{
		}

		public void Dispose() { }
	}

	internal class HelloExtensionsProvider : IHelloExtensionsProvider
	{
		public void Dispose() { }
	}

	internal class AuthenticationHandler : IClientAuthenticationHandler, IServerAuthenticationHandler
	{
		public AuthenticationHandler(IRandomGenerator randomGenerator, ICryptoProvider cryptoProvider)
		{
		}

		public void Dispose() { }
	}

	internal class CertificateVerifier : IServerCertificateVerifier, IClientCertificateVerifier
	{
		public void Dispose() { }
	}

	internal class ClientHelloValidator : IClientHelloValidator { }

	internal sealed class NullTlsEventSink : ITlsEventSink
	{
		/// <summary>
		/// One shared instance; the class has no state, so all callers can use it.
		/// </summary>
		public static readonly NullTlsEventSink Instance = new NullTlsEventSink();
	}

	internal class SystemClock { }

	internal class SessionCache { }

	internal static class SessionCacheFactory
	{
		/// <summary>
		/// Each call returns a new, separate cache.
		/// </summary>
		public static SessionCache CreateDefault()
		{
			return new SessionCache();
		}
	}

	internal class SessionTicketFactory
	{
		public SessionTicketFactory(ITicketSecretsProvider ticketSecretsProvider, SystemClock clock)
		{
		}
	}

	/// <summary>
	/// Keeps session tickets by id; past the capacity the oldest are dropped until the retained count is left.
	/// </summary>
	internal class BoundedSessionTicketStore : ISessionTicketStore
	{
		private readonly object _sync = new object();
		/// <summary>
		/// Tickets by Base64 key. _order lists each key once, in the order it was first stored, and
		/// stays in step with the dictionary because removal happens only through it.
		/// </summary>
		private readonly Dictionary<string, gvmsy> _tickets = new Dictionary<string, gvmsy>();
		private readonly Queue<string> _order = new Queue<string>();
		private readonly int _capacity;
		private readonly int _retained;

		public BoundedSessionTicketStore(SessionTicketFactory ticketFactory, int capacity, int retained)
		{
			_capacity = capacity;
			_retained = retained;
		}

		public void Store(gvmsy ticket)
		{
			string key = GetKey(ticket.Id);
			lock (_sync)
			{
				// A replaced ticket keeps its original queue place, so eviction goes by first
				// storage, not by last use.
				if (!_tickets.ContainsKey(key))
					_order.Enqueue(key);
				_tickets[key] = ticket;
				// Eviction starts only past capacity, then drops down to the retained count in one
				// pass: with capacity 4 and retained 2, storing a fifth ticket removes the three
				// oldest. A retained count at or above the current count removes nothing.
				if (_tickets.Count > _capacity)
				{
					while (_tickets.Count > _retained)
						_tickets.Remove(_order.Dequeue());
				}
			}
		}

		public gvmsy Find(oriok<byte> id)
		{
			gvmsy ticket;
			// Missing ids yield the default of the ticket type.
			lock (_sync)
				_tickets.TryGetValue(GetKey(id), out ticket);
			return ticket;
		}

		public void Dispose()
		{
			lock (_sync)
			{
				_tickets.Clear();
				_order.Clear();
			}
		}

		private static string GetKey(oriok<byte> id)
		{
			// The library overload encodes Count bytes of the given array from the given offset,
			// so ids with equal bytes map to the same key wherever they sit in memory.
			return Convert.ToBase64String(id.aoczs, id.duuok, id.Count);
		}
	}

	/// <summary>
	/// HKDF of RFC 5869 with the labels of RFC 8446 §7.1.
	/// </summary>
	internal class HkdfProvider : IDisposable
	{
		public void Dispose() { }

		internal static byte[] Extract(HashingAlgorithmId hashAlgorithm, byte[] salt, byte[] keyMaterial)
		{
			// HKDF.Extract takes the key material before the salt, the reverse of this method's
			// parameters.
			return HKDF.Extract(GetName(hashAlgorithm), keyMaterial, salt);
		}

		internal static byte[] ExpandLabel(HashingAlgorithmId hashAlgorithm, byte[] secret, string label, byte[] context, int length)
		{
			byte[] fullLabel = EncodingTools.UTF8.GetBytes("tls13 " + label);
			// Info is the label structure: 2-byte output length, 1-byte label length, the label
			// with "tls13 " in front, 1-byte context length, then the context. For "finished",
			// empty context and length 32 this is 18 bytes: 00 20 0E, "tls13 finished", 00.
			// Lengths over their field size keep only their low bits.
			byte[] info = new byte[4 + fullLabel.Length + context.Length];
			info[0] = (byte)(length >> 8);
			info[1] = (byte)length;
			info[2] = (byte)fullLabel.Length;
			fullLabel.CopyTo(info, 3);
			info[3 + fullLabel.Length] = (byte)context.Length;
			context.CopyTo(info, 4 + fullLabel.Length);
			return HKDF.Expand(GetName(hashAlgorithm), secret, length, info);
		}

		internal static HashAlgorithmName GetName(HashingAlgorithmId hashAlgorithm)
		{
			// The enum member's name becomes the algorithm name, so it must spell a name the HKDF
			// and HMAC calls recognize.
			return new HashAlgorithmName(hashAlgorithm.ToString());
		}
	}

	/// <summary>
	/// Derives the PSK, early secret and resumption binder key of each ticket (RFC 8446 §4.6.1, §7.1).
	/// </summary>
	internal class TicketSecretsProvider : ITicketSecretsProvider
	{
		public TicketSecretsProvider(IRandomGenerator randomGenerator, ICryptoProvider cryptoProvider, IHandshakeSecretsProvider handshakeSecretsProvider, SessionCache sessionCache)
		{
		}

		public IEnumerable<TicketWithEarlySecrets> ComputeEarlySecrets(IEnumerable<StoredSessionTicket> tickets, ReadOnlyArray<byte> transcriptPrefix, DateTime currentTime)
		{
			// For each ticket, the PSK comes from the resumption master secret, the label
			// "resumption" and the ticket nonce. The early secret is Extract of that PSK with a
			// zero-filled salt of hash length, and the binder key expands the early secret with
			// "res binder" and the hash of empty input. Each output is one hash length long.
			// ToArray runs all of this once, at call time, instead of again on every enumeration
			// of the result.
			return tickets.Select(ticket =>
			{
				HashingAlgorithmId hash = ticket.CipherSuite.HashAlgorithm;
				int length = ticket.CipherSuite.HashLength;
				byte[] psk = HkdfProvider.ExpandLabel(hash, ticket.ResumptionMasterSecret.Bytes, "resumption", ticket.Message.Nonce, length);
				byte[] earlySecret = HkdfProvider.Extract(hash, new byte[length], psk);
				byte[] binderKey = HkdfProvider.ExpandLabel(hash, earlySecret, "res binder", HashingAlgorithm.ComputeHash(hash, new byte[0]), length);
				return new TicketWithEarlySecrets(new EarlySecrets(new Secret(psk), new Secret(earlySecret), new BinderSecret(new BinderKey(binderKey))), hash);
			}).ToArray();
		}

		public void Dispose() { }
	}

	/// <summary>
	/// Computes a PSK binder as a Finished over the partial transcript (RFC 8446 §4.2.11.2, §4.4.4).
	/// </summary>
	internal class PskBinderComputer : IPskBinderComputer
	{
		public PskBinderComputer(ICryptoProvider cryptoProvider, IRandomGenerator randomGenerator)
		{
		}

		public PskBinderEntry ComputeBinder(BinderKey binderKey, ReadOnlyArray<byte> transcript, HashingAlgorithmId hashAlgorithm)
		{
			// Hashes the given transcript once; its length also sets the finished key's length.
			byte[] transcriptHash = HashingAlgorithm.ComputeHash(hashAlgorithm, transcript.ToArray());
			byte[] finishedKey = HkdfProvider.ExpandLabel(hashAlgorithm, binderKey.Bytes, "finished", new byte[0], transcriptHash.Length);
			// The binder is the HMAC of the transcript hash keyed by the finished key, so it is
			// one hash length long, for example 32 bytes for a 256-bit hash, which fits the 1-byte
			// length prefix it gets in the ClientHello.
			return new PskBinderEntry(CryptographicOperations.HmacData(HkdfProvider.GetName(hashAlgorithm), finishedKey, transcriptHash));
		}

		public void Dispose() { }
	}

	internal class CertificateMessageParser : IHandshakeMessageParser { }
	internal class CertificateRequestMessageParser : IHandshakeMessageParser { }
	internal class CertificateVerifyMessageParser : IHandshakeMessageParser { }
	internal class ClientHelloMessageParser : IHandshakeMessageParser { }
	internal class ServerHelloMessageParser : IHandshakeMessageParser { }
	internal class EncryptedExtensionsMessageParser : IHandshakeMessageParser { }
	internal class EndOfEarlyDataMessageParser : IHandshakeMessageParser { }
	internal class FinishedMessageParser : IHandshakeMessageParser { }
	internal class KeyUpdateMessageParser : IHandshakeMessageParser { }
	internal class NewSessionTicketMessageParser : IHandshakeMessageParser { }

	internal class CompositeHandshakeMessageParser : IHandshakeMessageParser
	{
		public CompositeHandshakeMessageParser(ConcurrentDictionary<HandshakeType, IHandshakeMessageParser> parsers)
		{
		}
	}
}
