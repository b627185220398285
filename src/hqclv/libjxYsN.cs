/*
 * Declares the contracts for a TLS-style connection layer: interfaces for connections, session
 * registries, pipeline stages, handshake data, record and block transforms, signing and channels.
 * Alongside them are enums for handshake message types, roles, states and close codes, and two
 * constant tables of field and AEAD sizes. No method has a body here, and the only state is the
 * static Lookup.Map field.
 */
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Rebex.Security.Cryptography;
using Rebex.Security.Cryptography.Pkcs;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Linq;
using Rebex.Net;
using Rebex.Security.Certificates;
using Rebex.Security;
namespace hqclv
{
	/// <summary>
	/// Ready, Completion and Closed are tasks, so callers await connection state instead of
	/// polling; Closed yields the CodeNumber of the close.
	/// </summary>
	internal interface IConnection : rqixl, IReadableChannel, bweno, anzmu, kqhzb, System.IDisposable, upkue
	{

		int Id { get; }
		System.Threading.Tasks.Task<rqixl> Ready { get;}
		System.Threading.Tasks.Task Completion { get;}
		System.Threading.Tasks.Task<CodeNumber> Closed { get;}
		System.Threading.Tasks.Task SendAsync(gvhxn p0);
	}



	internal interface ISessionRegistry : zteko, itrip, System.IDisposable
	{

		/// <summary>
		/// ConcurrentDictionary lets several threads add, look up and remove sessions by Guid
		/// without an outside lock around each single call. A check followed by an add still needs
		/// TryAdd or GetOrAdd to stay atomic.
		/// </summary>
		System.Collections.Concurrent.ConcurrentDictionary<System.Guid, aiqai> Sessions { get;}
	}






	/// <summary>
	/// T0 is contravariant and T1 covariant, so an IPipelineStage&lt;object, string&gt; can stand
	/// in for an IPipelineStage&lt;string, object&gt;. T1 appears only inside LinkTo's
	/// hurvu&lt;T1&gt; parameter, which the compiler allows for an out parameter only when hurvu's
	/// own type parameter is contravariant.
	/// </summary>
	internal interface IPipelineStage<in T0, out T1> : hurvu<T0>, rihig
	{
		void LinkTo(hurvu<T1> p0);
	}
	internal interface IConnectionHandler : fxtfr
	{

		ConnectionStatus Status { get;}
		pzahf<int> Counter { get;}
		System.Threading.Tasks.Task RunAsync();
		void Stop();
		rvqde CreateContext();
	}
	internal interface IMessageBuilder
	{
		mocji<zdjzr> Build(oriok<byte> p0, ymyoi p1, pinlo<wesja> p2, quclt p3);
		mocji<zdjzr> BuildWith(oriok<byte> p0, ymyoi p1, tumwu p2, pinlo<wesja> p3, quclt p4);
	}
	internal interface IDispatcher
	{
		/// <summary>
		/// Takes a parameterless callback and returns nothing, so any result or exception has to be
		/// carried out by the callback itself.
		/// </summary>
		void Post(System.Action p0);
	}
	internal interface IKeyExchange : System.IDisposable
	{
		ychtv CreateLocal(nofxb p0);
		ychtv CreateRemote(nofxb p0);
		ufvdj Derive(yzpvf p0);
	}
	internal interface IHandshakeInfo : fxtfr
	{

		eddqq Parameters { get;}
		ymyoi Context { get;}
		irckd Details { get;}
		bool IsResumed { get;}
		oriok<byte> Data { get;}
	}
	internal interface IRecordTransform : System.IDisposable
	{

		rehvq State { get;}
		void Configure(qpatj p0);
		puiuo CreateState();
		int Transform(oriok<byte> p0, oriok<byte> p1);
	}
	internal interface IReadableChannel : kqhzb, System.IDisposable, upkue
	{
		System.Threading.Tasks.Task<int> ReadAsync(System.ArraySegment<byte> p0);
		System.Threading.Tasks.Task FlushAsync();
	}


	internal interface ISigner : System.IDisposable
	{
		bool Verify(ychtv p0, cwfjr p1, oriok<byte> p2, Rebex.Security.Cryptography.HashingAlgorithmId p3);
		oriok<byte> Sign(ychtv p0, cwfjr p1, Rebex.Security.Cryptography.HashingAlgorithmId p2);
	}

	internal enum SwitchState : byte
	{
		Off = 0,
		On = 1,
		Auto = 2
	}

	internal enum Role : int
	{
		Client = 1,
		Server = 2
	}
	/// <summary>
	/// The protocol messages, numbered 0 through 24 plus 254, follow TLS handshake numbering, and
	/// the byte base type matches the one-byte type field.
	/// </summary>
	internal enum HandshakeType : byte
	{

		HelloRequest = 0,
		ClientHello = 1,
		ServerHello = 2,
		NewSessionTicket = 4,
		EndOfEarlyData = 5,
		EncryptedExtensions = 8,
		Certificate = 11,
		CertificateRequest = 13,
		CertificateVerify = 15,
		Finished = 20,
		KeyUpdate = 24,
		MessageHash = 254,
		Internal111 = 111,
		Internal112 = 112,
		Internal113 = 113,
		Internal114 = 114,
		Internal115 = 115,
		Internal116 = 116,
		Internal117 = 117
	}
	internal interface IHasSettings
	{
		bhvis Settings { get;}
	}

	internal enum Phase
	{
		None = 0,
		Partial = 1,
		Complete = 2
	}

	internal interface IBlockTransform : System.IDisposable
	{
		int InputBlockSize { get;}
		void SetKey(byte[] p0);
		void SetIV(byte[] p0);
		int TransformBlock(byte[] p0, int p1, int p2, byte[] p3, int p4);
	}




	internal interface IAvailability
	{

		bool IsAvailable { get;}
	}



	internal interface IPublicKeyCodec
	{
		Rebex.Security.Cryptography.Pkcs.PublicKeyInfo Decode(byte[] p0);
		byte[] Encode(Rebex.Security.Cryptography.Pkcs.PublicKeyInfo p0);
	}

	internal enum Toggle
	{
		Disabled = 0,
		Enabled = 1
	}

	internal interface IChannelControl
	{
		void SetMode(bool p0);
		void Attach(fmphc p0);
	}

	internal interface IStreamChannel : IChannelControl
	{
		int Read(byte[] p0, int p1, int p2);
		void Write(byte[] p0, int p1, int p2);
		long Seek(xjtcx p0, long p1);
		void Flush();
	}

	internal interface ICipherTransform
	{
		void Initialize(qxccc p0, bool p1, int p2);
		ICipherTransform Derive(qxccc p0, bool p1, int p2);
		void Process(byte[] p0, int p1, int p2);
		void Complete();
		void SetOutput(gayph p0);
	}

	internal static class FieldSizes
	{
		internal const int ShortLength = 15;
		internal const int LongLength = 16;
	}

	/// <summary>
	/// Values run from 0 to 19 without gaps, so a range check of 0 to 19 gives the same answer as
	/// Enum.IsDefined. IConnection.Closed reports its result in this type.
	/// </summary>
	internal enum CodeNumber : int
	{
		Code0 = 0,
		Code1 = 1,
		Code2 = 2,
		Code3 = 3,
		Code4 = 4,
		Code5 = 5,
		Code6 = 6,
		Code7 = 7,
		Code8 = 8,
		Code9 = 9,
		Code10 = 10,
		Code11 = 11,
		Code12 = 12,
		Code13 = 13,
		Code14 = 14,
		Code15 = 15,
		Code16 = 16,
		Code17 = 17,
		Code18 = 18,
		Code19 = 19
	}

	/// <summary>
	/// NonceLength minus ExplicitNonceLength leaves 4 nonce bytes that are not sent in the record.
	/// In the TLS 1.2 GCM layout, n plaintext bytes take 8 + n + 16 bytes on the wire, so 100
	/// becomes 124.
	/// </summary>
	internal static class AeadSizes
	{
		public const int ExplicitNonceLength = 8;
		public const int NonceLength = 12;
		public const int TagLength = 16;
		public const int BlockLength = 16;
	}



	internal enum StageKind
	{
		Initial = 0,
		Stopping = 2,
		Running = 1,
		Stopped = 3
	}







	internal class Lookup
	{
		/// <summary>
		/// Static and without an initializer, so it is null until some code assigns it, and every
		/// user of Lookup shares that one instance. Reading a missing key through the indexer
		/// throws KeyNotFoundException.
		/// </summary>
		internal static Dictionary<string, int> Map;

	}
	internal enum SuiteFlags
	{
		Flag1 = 1,
		Flag2 = 2,
		Flag4 = 4,
		Flag8 = 8,
		Flag16 = 16,
		Flag32 = 32,
		Flag64 = 64,
		Flag128 = 128,
		Flag256 = 256,
		Flag512 = 512,
		Flag1024 = 1024,
		CombinedA = 15728816,
		CombinedB = 251658296,
		/// <summary>
		/// All is 2147483647, which has every bit below the sign bit set. It therefore contains
		/// each single flag above as well as CombinedA and CombinedB, and x &amp; All equals x for
		/// any non-negative x.
		/// </summary>
		All = 2147483647
	}

	internal enum Severity : byte
	{
		Low = 1,
		Medium = 2,
		High = 3
	}

	internal enum StepKind : int
	{
		Step0 = 0,
		Step1 = 1,
		Step2 = 2,
		Step3 = 3,
		Step4 = 4,
		Step5 = 5
	}

	internal enum ConnectionStatus : int
	{
		Idle = 0,
		Active = 1,
		Closed = 2
	}

	/// <summary>
	/// No member has the value 5, 12 or 13. Casting such a number still succeeds but yields an
	/// unnamed value whose ToString is just the digits.
	/// </summary>
	internal enum AlgorithmId : int
	{
		Id1 = 1,
		Id2 = 2,
		Id3 = 3,
		Id4 = 4,
		Id6 = 6,
		Id7 = 7,
		Id8 = 8,
		Id9 = 9,
		Id10 = 10,
		Id11 = 11,
		Id14 = 14,
		Id15 = 15,
		Id16 = 16
	}

}
