/*
 * Models the handshake data a client uses to resume a session with a ticket. ClientHelloMessage
 * serializes itself with big-endian length prefixes and always places the pre-shared-key extension
 * last, with its binders at the very end, so the partial transcript is the encoding minus those
 * trailing binder bytes. Stored tickets carry the secret and cipher suite they came with, and the
 * remaining classes are plain holders of identities, binders, secrets and ticket fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using hqclv;
using Rebex.Security.Cryptography;

namespace Rebex.Net
{
	internal abstract class HandshakeMessage : IDisposable
	{
		public abstract string GetDescription();

		public virtual void Dispose() { }
	}

	internal class KeySchedule : IDisposable
	{
		public virtual KeySchedule Clone()
		{
			// MemberwiseClone is shallow: the copy shares every reference field with the original.
			return (KeySchedule)MemberwiseClone();
		}

		public virtual void Dispose() { }
	}

	/// <summary>
	/// A ClientHello (RFC 8446 §4.1.2) whose extensions are encoded in order with pre_shared_key last.
	/// </summary>
	internal class ClientHelloMessage : HandshakeMessage
	{
		private const ushort PreSharedKeyExtensionType = 41;

		private readonly byte[] _random;
		private readonly byte[] _sessionId;
		private readonly ushort[] _cipherSuites;
		private readonly IEnumerable<Pair<ushort, byte[]>> _extensions;
		private readonly PreSharedKeyExtension _preSharedKey;

		public ClientHelloMessage(byte[] random, byte[] sessionId, ushort[] cipherSuites, IEnumerable<Pair<ushort, byte[]>> extensions, PreSharedKeyExtension preSharedKey)
		{
			_random = random;
			_sessionId = sessionId;
			_cipherSuites = cipherSuites;
			_extensions = extensions;
			_preSharedKey = preSharedKey;
		}

		/// <summary>
		/// The encoded message up to its binders, with the length fields of the whole message.
		/// </summary>
		public ReadOnlyArray<byte> PartialTranscript
		{
			get
			{
				byte[] message = Encode();
				// Binders are the last bytes of the encoding, so cutting EncodeBinders().Count()
				// bytes leaves every length field intact, including those that count the binders.
				// Two 32-byte binders give 2 + 2 × 33 = 68 bytes removed.
				return (ReadOnlyArray<byte>)message.Take(message.Length - EncodeBinders().Count()).ToArray();
			}
		}

		/// <summary>
		/// Only the pre-shared-key extension changes; when the new binders have the same lengths,
		/// both messages share one partial transcript.
		/// </summary>
		public ClientHelloMessage WithExtension(PreSharedKeyExtension preSharedKey)
		{
			return new ClientHelloMessage(_random, _sessionId, _cipherSuites, _extensions, preSharedKey);
		}

		public byte[] Encode()
		{
			OfferedPsks psks = _preSharedKey.OfferedPsks;
			IEnumerable<byte> identities = Vector(2, psks.Identities.SelectMany(identity => Vector(2, identity.Identity).Concat(Number(identity.ObfuscatedTicketAge, 4))));
			var preSharedKey = new Pair<ushort, byte[]>(PreSharedKeyExtensionType, identities.Concat(EncodeBinders()).ToArray());
			IEnumerable<byte> extensions = _extensions.Concat(new[] { preSharedKey }).SelectMany(extension => Number(extension.First, 2).Concat(Vector(2, extension.Second)));
			// Legacy version 3,3 and the compression list 1,0 (one method, value zero) are fixed
			// bytes; the session id takes a 1-byte length, and the suites and extensions take
			// 2-byte lengths.
			IEnumerable<byte> body = new byte[] { 3, 3 }.Concat(_random).Concat(Vector(1, _sessionId))
				.Concat(Vector(2, _cipherSuites.SelectMany(suite => Number(suite, 2))))
				.Concat(new byte[] { 1, 0 })
				.Concat(Vector(2, extensions));
			// The handshake header is the type byte and a 3-byte body length.
			return new[] { (byte)HandshakeType.ClientHello }.Concat(Vector(3, body)).ToArray();
		}

		public override string GetDescription()
		{
			return "ClientHello";
		}

		private IEnumerable<byte> EncodeBinders()
		{
			return Vector(2, _preSharedKey.OfferedPsks.Binders.SelectMany(binder => Vector(1, binder.Bytes)));
		}

		private static IEnumerable<byte> Vector(int lengthSize, IEnumerable<byte> data)
		{
			byte[] bytes = data.ToArray();
			// The prefix counts bytes, not items.
			return Number(bytes.Length, lengthSize).Concat(bytes);
		}

		private static IEnumerable<byte> Number(long value, int size)
		{
			// Writes the low size bytes of value, most significant first: Number(0x1234, 2) gives
			// 0x12, 0x34. Higher bytes are dropped, so a 300-byte vector with a 1-byte length
			// would record 44.
			return Enumerable.Range(0, size).Select(i => (byte)(value >> (8 * (size - 1 - i))));
		}
	}

	internal class PreSharedKeyExtension
	{
		public PreSharedKeyExtension(OfferedPsks offeredPsks, bool placeholder = false)
		{
			OfferedPsks = offeredPsks;
		}

		public OfferedPsks OfferedPsks { get; private set; }
	}

	internal class OfferedPsks
	{
		public OfferedPsks(ReadOnlyArray<PskIdentity> identities, ReadOnlyArray<PskBinderEntry> binders)
		{
			Identities = identities;
			Binders = binders;
		}

		public ReadOnlyArray<PskIdentity> Identities { get; private set; }

		public ReadOnlyArray<PskBinderEntry> Binders { get; private set; }
	}

	internal class PskIdentity
	{
		public PskIdentity(byte[] identity, uint obfuscatedTicketAge)
		{
			Identity = identity;
			ObfuscatedTicketAge = obfuscatedTicketAge;
		}

		public byte[] Identity { get; private set; }

		public uint ObfuscatedTicketAge { get; private set; }
	}

	internal class PskBinderEntry
	{
		public PskBinderEntry(byte[] bytes)
		{
			Bytes = bytes;
		}

		public byte[] Bytes { get; private set; }
	}

	internal class NewSessionTicketMessage
	{
		public NewSessionTicketMessage(uint ageAdd, byte[] nonce, byte[] ticket)
		{
			AgeAdd = ageAdd;
			Nonce = nonce;
			Ticket = ticket;
		}

		public uint AgeAdd { get; private set; }

		public byte[] Nonce { get; private set; }

		public byte[] Ticket { get; private set; }
	}

	/// <summary>
	/// A ticket the client kept, with the secret and suite of the connection that got it and its age.
	/// </summary>
	internal class StoredSessionTicket
	{
		private readonly TimeSpan _age;

		public StoredSessionTicket(NewSessionTicketMessage message, Secret resumptionMasterSecret, Tls13CipherSuite cipherSuite, TimeSpan age)
		{
			Message = message;
			ResumptionMasterSecret = resumptionMasterSecret;
			CipherSuite = cipherSuite;
			_age = age;
		}

		public NewSessionTicketMessage Message { get; private set; }

		public Secret ResumptionMasterSecret { get; private set; }

		public Tls13CipherSuite CipherSuite { get; private set; }

		public uint ObfuscatedAge
		{
			// Milliseconds of age, fraction dropped, plus AgeAdd modulo 2^32: 1500 ms with AgeAdd
			// 4294967040 wraps to 1244.
			get { return unchecked((uint)_age.TotalMilliseconds + Message.AgeAdd); }
		}
	}

	internal class Tls13CipherSuite
	{
		public Tls13CipherSuite(HashingAlgorithmId hashAlgorithm)
		{
			HashAlgorithm = hashAlgorithm;
		}

		public HashingAlgorithmId HashAlgorithm { get; private set; }

		public int HashLength
		{
			// Hashes empty input just to learn the digest size, for example 32 for a 256-bit hash.
			get { return HashingAlgorithm.ComputeHash(HashAlgorithm, new byte[0]).Length; }
		}
	}

	internal class Secret
	{
		public Secret(byte[] bytes)
		{
			Bytes = bytes;
		}

		public byte[] Bytes { get; private set; }
	}

	internal class BinderKey : Secret
	{
		public BinderKey(byte[] bytes) : base(bytes) { }
	}

	internal class BinderSecret
	{
		public BinderSecret(BinderKey key)
		{
			Key = key;
		}

		public BinderKey Key { get; private set; }
	}

	internal class EarlySecrets
	{
		public EarlySecrets(Secret psk, Secret earlySecret, BinderSecret resumptionBinder)
		{
			Psk = psk;
			EarlySecret = earlySecret;
			ResumptionBinder = resumptionBinder;
		}

		public Secret Psk { get; private set; }

		public Secret EarlySecret { get; private set; }

		public BinderSecret ResumptionBinder { get; private set; }
	}

	internal class TicketWithEarlySecrets
	{
		public TicketWithEarlySecrets(EarlySecrets earlySecrets, HashingAlgorithmId hashAlgorithm)
		{
			EarlySecrets = earlySecrets;
			HashAlgorithm = hashAlgorithm;
		}

		public EarlySecrets EarlySecrets { get; private set; }

		public HashingAlgorithmId HashAlgorithm { get; private set; }
	}

	internal class ClientHandshakeContext
	{
		public DateTime GetCurrentTime()
		{
			// Returns UTC, independent of the machine's time zone.
			return DateTime.UtcNow;
		}
	}
}
