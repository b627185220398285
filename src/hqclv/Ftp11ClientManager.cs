/*
 * Declares the shared vocabulary for a TLS, SSH and virtual file-system layer: enums whose numbers
 * match TLS, X.509 and SOCKS field values, plus interfaces for sockets, record ciphers, key
 * schedules, file-system providers and server hosting. The file holds only declarations, so it
 * fixes contracts and no control flow. The interfaces combine through inheritance:
 * IFileSystemProvider takes in INodeResolver and IValueAccessor, IAsyncTlsSocket extends
 * ITlsSocket, and the record encryptor and decryptor extend IRecordCipher. Several enums use byte
 * or ushort as their underlying type, so a value read from a one- or two-byte protocol field casts
 * straight to the enum.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Rebex;
using Rebex.IO.FileSystem;
using Rebex.Net;
using Rebex.Security.Certificates;
using Rebex.Security.Cryptography;
using Rebex.Security.Cryptography.Pkcs;
namespace hqclv
{
    /// <summary>
    /// TLS alert description codes, one byte each. A member with no explicit value counts up from
    /// the one before it, so BadCertificate = 42 gives UnsupportedCertificate 43 through
    /// DecryptError 51, and ProtocolVersion = 70 gives InsufficientSecurity 71. Casting a byte that
    /// has no member still succeeds and yields an unnamed value, for which Enum.IsDefined returns
    /// false.
    /// </summary>
    internal enum TlsAlertCode : byte
    {
        /// <summary>
        /// CloseNotify is 0, so it is also default(TlsAlertCode). A field that was never assigned
        /// reads as CloseNotify.
        /// </summary>
        CloseNotify,
        UnexpectedMessage = 10,
        BadRecordMac = 20,
        RecordOverflow = 22,
        HandshakeFailure = 40,
        BadCertificate = 42,
        UnsupportedCertificate,
        CertificateRevoked,
        CertificateExpired,
        CertificateUnknown,
        IllegalParameter,
        UnknownCa,
        AccessDenied,
        DecodeError,
        DecryptError,
        ProtocolVersion = 70,
        InsufficientSecurity,
        InternalError = 80,
        InappropriateFallback = 86,
        UserCanceled = 90,
        MissingExtension = 109,
        UnsupportedExtension = 110,
        UnrecognizedName = 112,
        BadCertificateStatusResponse = 113,
        UnknownPskIdentity = 115,
        CertificateRequired = 116,
        NoApplicationProtocol = 120
    }

    /// <summary>
    /// Sixteen static string-to-int dictionaries with no initializer, so each one is null until it
    /// is assigned, and a lookup before that throws NullReferenceException. Because they are
    /// static, every caller and thread shares one instance of each. Dictionary gives no guarantee
    /// under concurrent writes.
    /// </summary>
    internal class StringSwitchTables
    {
        internal static Dictionary<string, int> Table01;
        internal static Dictionary<string, int> Table02;
        internal static Dictionary<string, int> Table03;
        internal static Dictionary<string, int> Table04;
        internal static Dictionary<string, int> Table05;
        internal static Dictionary<string, int> Table06;
        internal static Dictionary<string, int> Table07;
        internal static Dictionary<string, int> Table08;
        internal static Dictionary<string, int> Table09;
        internal static Dictionary<string, int> Table10;
        internal static Dictionary<string, int> Table11;
        internal static Dictionary<string, int> Table12;
        internal static Dictionary<string, int> Table13;
        internal static Dictionary<string, int> Table14;
        internal static Dictionary<string, int> Table15;
        internal static Dictionary<string, int> Table16;
    }

    internal static class SshOptionValues
    {
        /// <summary>
        /// A const cast lets this number be used wherever an SshOptions is expected, whether or not
        /// SshOptions names that value.
        /// </summary>
        public const SshOptions Extended = (SshOptions)2097152;
    }

    internal interface IByteTransform
    {
        byte[] Transform(byte[] data);
    }

    /// <summary>
    /// The caller picks the value's type through T, and a string name is the only key. Two members
    /// with the same name cannot be told apart through this interface.
    /// </summary>
    internal interface IValueAccessor
    {
        T GetValue<T>(object target, string name);

        void SetValue<T>(object target, string name, T value);
    }

    /// <summary>
    /// Sign returns the signature as oriok&lt;byte&gt;, and Verify takes the same type back. A Sign
    /// result can go straight into Verify with the same key, data and hash algorithm. The interface
    /// extends IDisposable, so an owner disposes it when done.
    /// </summary>
    internal interface ISignatureProvider : IDisposable
    {
        bool Verify(ychtv key, cwfjr data, oriok<byte> signature, HashingAlgorithmId hashAlgorithm);

        oriok<byte> Sign(ychtv key, cwfjr data, HashingAlgorithmId hashAlgorithm);
    }

    /// <summary>
    /// Through IDeserializationCallback, an implementer also gets OnDeserialization once the graph
    /// it belongs to has been deserialized by a formatter that honours that interface.
    /// </summary>
    internal interface IStateHolder : IDeserializationCallback
    {
        sqwce State { get; }

        void Attach(sqwce state);

        void Detach(sqwce state);
    }

    /// <summary>
    /// Idle is 0, so a ProcessingState field that was never set reads as Idle.
    /// </summary>
    internal enum ProcessingState
    {
        Idle,
        Running,
        Completed,
        Failed
    }

    /// <summary>
    /// Decode and Encode convert in opposite directions between raw bytes and PrivateKeyInfo.
    /// </summary>
    internal interface IPrivateKeyCodec
    {
        PrivateKeyInfo Decode(byte[] data);

        byte[] Encode(PrivateKeyInfo key);
    }

    /// <summary>
    /// None is pinned to -1, so each StageN has the value N (Stage0 = 0, Stage15 = 15). As a result
    /// default(ProtocolStage) is Stage0, not None.
    /// </summary>
    internal enum ProtocolStage
    {
        None = -1,
        Stage0,
        Stage1,
        Stage2,
        Stage3,
        Stage4,
        Stage5,
        Stage6,
        Stage7,
        Stage8,
        Stage9,
        Stage10,
        Stage11,
        Stage12,
        Stage13,
        Stage14,
        Stage15
    }

    internal interface IKeySchedule : IDisposable
    {
        cwfjr CurrentSecret { get; }

        HashingAlgorithmId HashAlgorithm { get; }

        mjeki Expander { get; }

        cwfjr DeriveSecret(oriok<byte> context);

        cwfjr EmptySecret { get; }

        IKeySchedule Clone();
    }

    /// <summary>
    /// TLS handshake message type byte. HelloRequest, ClientHello and ServerHello take 0 to 2.
    /// Certificate = 11 starts a run that reaches ClientKeyExchange at 16, and Finished is pinned
    /// to 20.
    /// </summary>
    internal enum HandshakeMessageType : byte
    {
        HelloRequest,
        ClientHello,
        ServerHello,
        Certificate = 11,
        ServerKeyExchange,
        CertificateRequest,
        ServerHelloDone,
        CertificateVerify,
        ClientKeyExchange,
        Finished = 20
    }

    /// <summary>
    /// Almost every operation comes in pairs: one overload takes an IFileSystemNode and the other a
    /// tsgfi path, and each changing call returns an IFileSystemNode. Copy covers all four
    /// node/path combinations, while Move has three and no path-to-path form. Through INodeResolver
    /// the provider also resolves paths and checks existence.
    /// </summary>
    internal interface IFileSystemProvider : IValueAccessor, mjuiq, IDisposable, INodeResolver
    {
        string Name { get; }

        ilgun Capabilities { get; }

        object Tag { get; set; }

        IFileSystemNode CreateNode(IFileSystemNode parent, IFileSystemNode child);

        IFileSystemNode CreateNode(tsgfi parentPath, IFileSystemNode child);

        IFileSystemNode Rename(IFileSystemNode node, string newName);

        IFileSystemNode Rename(tsgfi path, string newName);

        IFileSystemNode Move(IFileSystemNode source, IFileSystemNode target);

        IFileSystemNode Move(IFileSystemNode source, tsgfi targetPath);

        IFileSystemNode Move(tsgfi sourcePath, IFileSystemNode target);

        IFileSystemNode Copy(IFileSystemNode source, IFileSystemNode target);

        IFileSystemNode Copy(tsgfi sourcePath, tsgfi targetPath);

        IFileSystemNode Copy(tsgfi sourcePath, IFileSystemNode target);

        IFileSystemNode Copy(IFileSystemNode source, tsgfi targetPath);

        IFileSystemNode Delete(IFileSystemNode node);

        IFileSystemNode Delete(tsgfi path);

        NodeContent GetContent(tsgfi path, NodeContentParameters parameters);

        NodeContent GetContent(IFileSystemNode node, NodeContentParameters parameters);

        IFileSystemNode SaveContent(tsgfi path, NodeContent content);

        IFileSystemNode SaveContent(IFileSystemNode node, NodeContent content);

        IFileSystemNode SetAttributes(IFileSystemNode node, NodeAttributes attributes);

        IFileSystemNode SetAttributes(tsgfi path, NodeAttributes attributes);

        long GetLength(IFileSystemNode node);

        long GetLength(tsgfi path);

        NodeAttributes GetAttributes(IFileSystemNode node);

        NodeAttributes GetAttributes(tsgfi path);

        NodeTimeInfo GetTimeInfo(IFileSystemNode node);

        NodeTimeInfo GetTimeInfo(tsgfi path);

        IFileSystemNode SetTimeInfo(IFileSystemNode node, NodeTimeInfo timeInfo);

        IFileSystemNode SetTimeInfo(tsgfi path, NodeTimeInfo timeInfo);

        /// <summary>
        /// nodeType defaults to NodeType.All, so a call without it asks for every kind. TNode must
        /// be a reference type that implements IFileSystemNode.
        /// </summary>
        IEnumerable<TNode> GetChildren<TNode>(IFileSystemNode parent, NodeType nodeType = NodeType.All) where TNode : class, IFileSystemNode;

        IEnumerable<TNode> GetChildren<TNode>(tsgfi parentPath, NodeType nodeType = NodeType.All) where TNode : class, IFileSystemNode;

        tsgfi GetPath(IFileSystemNode node);
    }

    /// <summary>
    /// Adds Increment to the read-only Value from ISequenceValue, and both use ulong. An
    /// ISequenceCounter can therefore go wherever an ISequenceValue is accepted.
    /// </summary>
    internal interface ISequenceCounter : ISequenceValue
    {
        ulong Increment();
    }

    /// <summary>
    /// ErrorD = -4 makes ErrorC -3, ErrorB -2 and ErrorA -1. Code1 restarts at 1 and runs to Code6
    /// = 6. Code12 is declared last but has the value 12, because declaration order does not matter
    /// once a value is explicit. No member is 0, so default(ResultCode) has no name.
    /// </summary>
    internal enum ResultCode
    {
        ErrorD = -4,
        ErrorC,
        ErrorB,
        ErrorA,
        Code1 = 1,
        Code2,
        Code3,
        Code4,
        Code5,
        Code6,
        Code10 = 10,
        Code16 = 16,
        Code17,
        Code19 = 19,
        Code20,
        Code22 = 22,
        Code23,
        Code24,
        Code25,
        Code26,
        Code27,
        Code28,
        Code30 = 30,
        Code12 = 12
    }

    /// <summary>
    /// Declares the same Decrypt(aonjs) as IRecordDecryptor, but inherits bhdvw instead of
    /// IRecordCipher. Code that holds one of the two cannot treat it as the other.
    /// </summary>
    internal interface ILegacyRecordDecryptor : bhdvw, oiryi, IDisposable
    {
        void Decrypt(aonjs record);
    }

    /// <summary>
    /// Paths resolve one at a time or in batches. Each form has a generic variant limited to
    /// reference types that implement IFileSystemNode. CreateContext returns an hnklq, the same
    /// type IFileSystemNode.Attach accepts.
    /// </summary>
    internal interface INodeResolver
    {
        IEnumerable<IFileSystemNode> GetNodes(IEnumerable<tsgfi> paths);

        IEnumerable<TNode> GetNodes<TNode>(IEnumerable<tsgfi> paths) where TNode : class, IFileSystemNode;

        IFileSystemNode GetNode(tsgfi path);

        TNode GetNode<TNode>(tsgfi path) where TNode : class, IFileSystemNode;

        bool Exists(tsgfi path);

        bool Exists(IFileSystemNode node);

        hnklq CreateContext();
    }

    /// <summary>
    /// Initial, Pending and Active take 0 to 2. Paused is pinned to 4, so no member has 3, and
    /// Resumed and Closed follow as 5 and 6.
    /// </summary>
    internal enum TransferState
    {
        Initial,
        Pending,
        Active,
        Paused = 4,
        Resumed,
        Closed
    }

    /// <summary>
    /// The single-bit members run from 1 to 1024, plus 32768. The Combined members are unions of
    /// those bits, named by their sum.
    /// </summary>
    [Flags]
    internal enum ChannelFeature
    {
        Feature1 = 1,
        Feature2 = 2,
        Feature4 = 4,
        Feature8 = 8,
        Feature16 = 16,
        Feature32 = 32,
        Feature64 = 64,
        Feature128 = 128,
        Feature256 = 256,
        Feature512 = 512,
        Feature1024 = 1024,
        Feature32768 = 32768,
        /// <summary>
        /// 33 = Feature32 | Feature1, 65 = 64 | 1, 97 = 64 | 32 | 1, and 193 = 128 | 64 | 1.
        /// Combined1052 below is 1024 | 16 | 8 | 4. Under [Flags], ToString gives the combined name
        /// when a value equals it exactly.
        /// </summary>
        Combined33 = 33,
        Combined65 = 65,
        Combined97 = 97,
        Combined193 = 193,
        Combined1052 = 1052
    }

    /// <summary>
    /// The kind reported by IStructureNode.Kind. None is 0 and therefore the default.
    /// </summary>
    internal enum NodeKind
    {
        None,
        Primitive,
        Constructed
    }

    /// <summary>
    /// Children holds further ITrackedOperation instances, so operations can nest into a tree.
    /// Start, Complete and Fail move an operation through its run, Fail carries the Exception, and
    /// Completion is the Task callers await. IServerContext.RegisterOperation accepts one together
    /// with an owner object.
    /// </summary>
    internal interface ITrackedOperation
    {
        IEnumerable<ITrackedOperation> Children { get; }

        string Name { get; set; }

        void Start();

        void Complete();

        void Fail(Exception error);

        Task Completion { get; }
    }

    /// <summary>
    /// A node implements IEnumerable&lt;IFileSystemNode&gt;, so foreach works directly on it. Each
    /// changing member returns an IFileSystemNode, like the provider methods of the same names
    /// reached through FileSystem. Attach takes the hnklq that INodeResolver.CreateContext returns.
    /// </summary>
    internal interface IFileSystemNode : IEnumerable<IFileSystemNode>, IEnumerable
    {
        IFileSystemProvider FileSystem { get; }

        string Name { get; }

        string Extension { get; }

        string FullName { get; }

        tsgfi Path { get; }

        NodeType NodeType { get; }

        IFileSystemNode Parent { get; }

        bool IsFile { get; }

        bool IsDirectory { get; }

        bool IsRoot { get; }

        bool IsVirtual { get; }

        long Length { get; }

        NodeAttributes Attributes { get; }

        NodeTimeInfo TimeInfo { get; }

        bool Exists { get; }

        object Tag { get; set; }

        ookgy ContentInfo { get; }

        IEnumerable<IFileSystemNode> GetChildren();

        IEnumerable<IFileSystemNode> GetChildren(NodeType nodeType);

        NodeContent GetContent(NodeContentParameters parameters);

        IFileSystemNode Delete();

        IFileSystemNode Refresh();

        IFileSystemNode Rename(string newName);

        IFileSystemNode CopyTo(IFileSystemNode target);

        IFileSystemNode MoveTo(IFileSystemNode target);

        IFileSystemNode SetContent(NodeContent content);

        IFileSystemNode SetAttributes(NodeAttributes attributes);

        IFileSystemNode SetTimeInfo(NodeTimeInfo timeInfo);

        bool IsAccessible();

        IFileSystemNode Attach(hnklq context);

        bool Matches(Func<IFileSystemNode, bool> predicate);
    }

    /// <summary>
    /// Services are keyed only by interface type. The class constraint rules out asking for a value
    /// type.
    /// </summary>
    internal interface IServiceLocator
    {
        TInterface GetService<TInterface>() where TInterface : class;
    }

    /// <summary>
    /// Start's parameters share their types with Port, Address, Settings, IsSecure and Logger, and
    /// it also takes a backlog count and a set of handlers. Items is a ConcurrentDictionary, so
    /// several threads can add and read entries without their own locking. Sessions, RemoveSession
    /// and GetSessionCount work on odext sessions.
    /// </summary>
    internal interface IServerContext
    {
        int Port { get; }

        string Address { get; }

        ILogTarget Logger { get; }

        fkose Settings { get; }

        bool IsSecure { get; }

        ConcurrentDictionary<object, object> Items { get; }

        IEnumerable<odext> Sessions { get; }

        void RemoveSession(odext session);

        void RegisterOperation(ITrackedOperation operation, object owner);

        string GetDescription();

        bool IsRunning { get; }

        bool IsStopping { get; }

        void Stop();

        void Start(int port, string address, fkose settings, bool secure, ILogTarget logger, int backlog, lwxjy<gliax> handlers);

        int GetSessionCount();

        int GetActiveOperationCount();
    }

    /// <summary>
    /// None is 0, Send is pinned to 2 and Both follows as 3. No member has the value 1.
    /// </summary>
    internal enum ShutdownMode
    {
        None,
        Send = 2,
        Both
    }

    /// <summary>
    /// The two overloads differ only in the extra byzto options argument. Both take the negotiated
    /// Tls13Suite and a gnxsr.
    /// </summary>
    internal interface IRecordCipherFactory : htqfx, IDisposable
    {
        gsveq CreateCipher(Tls13Suite suite, gnxsr keys, byzto options);

        gsveq CreateCipher(Tls13Suite suite, gnxsr keys);
    }

    internal interface ISocketMonitor
    {
        void OnSocketCreated(System.Net.Sockets.Socket socket);

        void Log(LogLevel level, string message, Exception error);
    }

    internal interface ISettingsSource
    {
        fsmqy Settings { get; }
    }

    /// <summary>
    /// Pending is 0, so an outcome that was never set reads as Pending.
    /// </summary>
    internal enum RequestOutcome
    {
        Pending,
        Accepted,
        Rejected
    }

    internal interface ISignerFactory : IDisposable
    {
        bzuak CreateSigner(ychtv key, oriok<byte> data, HashingAlgorithmId hashAlgorithm);
    }

    /// <summary>
    /// Two-byte TLS extension type codes. SignatureAlgorithms = 13 gives UseSrtp 14, Heartbeat 15
    /// and ApplicationLayerProtocolNegotiation 16. PreSharedKey = 41 runs to PskKeyExchangeModes
    /// 45. CertificateAuthorities = 47 runs to KeyShare 51. Codes 46 and 17 have no member.
    /// </summary>
    internal enum ExtensionType : ushort
    {
        ServerName,
        MaxFragmentLength,
        StatusRequest = 5,
        SupportedGroups = 10,
        SignatureAlgorithms = 13,
        UseSrtp,
        Heartbeat,
        ApplicationLayerProtocolNegotiation,
        SignedCertificateTimestamp = 18,
        ClientCertificateType,
        ServerCertificateType,
        Padding,
        PreSharedKey = 41,
        EarlyData,
        SupportedVersions,
        Cookie,
        PskKeyExchangeModes,
        CertificateAuthorities = 47,
        OidFilters,
        PostHandshakeAuth,
        SignatureAlgorithmsCert,
        KeyShare
    }

    internal interface IContentSource : mixfs
    {
        fmphc GetContent();
    }

    /// <summary>
    /// Protocol identifiers as sent in the TLS ALPN extension. ALPN compares them byte for byte, so
    /// "h2" and "H2" differ. As const strings, their values are compiled into each caller.
    /// </summary>
    internal static class AlpnProtocolIds
    {
        public const string Http09 = "http/0.9";

        public const string Http10 = "http/1.0";

        public const string Http11 = "http/1.1";

        public const string Spdy1 = "spdy/1";

        public const string Spdy2 = "spdy/2";

        public const string Spdy3 = "spdy/3";

        public const string StunTurn = "stun.turn";

        public const string StunNatDiscovery = "stun.nat-discovery";

        public const string Http2 = "h2";

        public const string Http2Cleartext = "h2c";

        public const string WebRtc = "webrtc";

        public const string ConfidentialWebRtc = "c-webrtc";

        public const string Ftp = "ftp";

        public const string Imap = "imap";

        public const string Pop3 = "pop3";

        public const string ManageSieve = "managesieve";

        public const string Coap = "coap";

        public const string XmppClient = "xmpp-client";

        public const string XmppServer = "xmpp-server";
    }

    /// <summary>
    /// Mirrors the X.509 key usage bit string with its first byte in the low eight bits.
    /// DigitalSignature, the first bit, is 0x80, and CrlSign and EncipherOnly sit at 2 and 1.
    /// DecipherOnly, the ninth bit, is the top bit of the second byte: 0x8000 = 32768.
    /// </summary>
    [Flags]
    internal enum KeyUsageBits
    {
        DigitalSignature = 128,
        NonRepudiation = 64,
        KeyEncipherment = 32,
        DataEncipherment = 16,
        KeyAgreement = 8,
        KeyCertSign = 4,
        CrlSign = 2,
        EncipherOnly = 1,
        DecipherOnly = 32768
    }

    /// <summary>
    /// Reason1 through Reason20 take the values 1 to 20. No member is 0.
    /// </summary>
    internal enum ErrorReason
    {
        Reason1 = 1,
        Reason2,
        Reason3,
        Reason4,
        Reason5,
        Reason6,
        Reason7,
        Reason8,
        Reason9,
        Reason10,
        Reason11,
        Reason12,
        Reason13,
        Reason14,
        Reason15,
        Reason16,
        Reason17,
        Reason18,
        Reason19,
        Reason20
    }

    /// <summary>
    /// EncryptBlock and DecryptBlock take arrays and offsets but no length. BlockSize is the only
    /// size the interface exposes.
    /// </summary>
    internal interface IBlockCipher
    {
        int BlockSize { get; }

        void EncryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);

        void DecryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
    }

    /// <summary>
    /// Returns Task&lt;bool&gt;, so a check can await I/O before accepting or rejecting the
    /// username and password.
    /// </summary>
    internal delegate Task<bool> CredentialValidator(string username, string password);

    internal enum ConnectionRole
    {
        Unspecified,
        Client,
        Server
    }

    internal interface IHandlerFactory : IDisposable
    {
        bhvin Create(jhiyq context);
    }

    internal interface ILinkable
    {
        void Unlink();

        void Link(ILinkable other);
    }

    /// <summary>
    /// Any async routine that takes an EndPoint and returns Task&lt;gqvcv&gt; can be plugged in as
    /// the connect step.
    /// </summary>
    internal delegate Task<gqvcv> SocketConnector(EndPoint targetEndPoint);

    /// <summary>
    /// One byte wide, with Closed = 0, so a new ChannelState starts as Closed.
    /// </summary>
    internal enum ChannelState : byte
    {
        Closed,
        Opening,
        Open
    }

    /// <summary>
    /// TLS named group codes. Secp256r1 = 23 makes Secp384r1 24 and Secp521r1 25, the three
    /// Brainpool curves 26 to 28, and X25519 29.
    /// </summary>
    internal enum CurveId
    {
        Secp256r1 = 23,
        Secp384r1,
        Secp521r1,
        BrainpoolP256r1,
        BrainpoolP384r1,
        BrainpoolP512r1,
        X25519
    }

    /// <summary>
    /// The two-byte version field, with the major number in the high byte. Tls10 = 769 = 0x0301,
    /// and the next members count up: Tls11 0x0302, Tls12 0x0303, Tls13 772 = 0x0304.
    /// </summary>
    internal enum ProtocolVersionCode : ushort
    {
        None,
        Tls10 = 769,
        Tls11,
        Tls12,
        Tls13
    }

    /// <summary>
    /// TLS 1.3 cipher suite codes. Aes128GcmSha256 = 4865 = 0x1301, and the following members count
    /// up to Aes128Ccm8Sha256 = 0x1305 (4869).
    /// </summary>
    internal enum Tls13Suite : ushort
    {
        None,
        Aes128GcmSha256 = 4865,
        Aes256GcmSha384,
        ChaCha20Poly1305Sha256,
        Aes128CcmSha256,
        Aes128Ccm8Sha256
    }

    /// <summary>
    /// Older codes put the hash in the high byte and the signature in the low byte. For example,
    /// 1025 = 0x0401 and 1027 = 0x0403 share hash byte 4, and 513 = 0x0201 and 515 = 0x0203 share
    /// hash byte 2. RsaPssRsaeSha256 = 2052 = 0x0804 starts a run that reaches RsaPssPssSha512 at
    /// 0x080B (2059).
    /// </summary>
    internal enum SignatureSchemeCode : ushort
    {
        None,
        RsaPkcs1Sha256 = 1025,
        RsaPkcs1Sha384 = 1281,
        RsaPkcs1Sha512 = 1537,
        EcdsaSecp256r1Sha256 = 1027,
        EcdsaSecp384r1Sha384 = 1283,
        EcdsaSecp521r1Sha512 = 1539,
        RsaPssRsaeSha256 = 2052,
        RsaPssRsaeSha384,
        RsaPssRsaeSha512,
        Ed25519,
        Ed448,
        RsaPssPssSha256,
        RsaPssPssSha384,
        RsaPssPssSha512,
        RsaPkcs1Sha1 = 513,
        EcdsaSha1 = 515
    }

    /// <summary>
    /// Success is 0, so a field that was never set reads as Success.
    /// </summary>
    internal enum AuthResult
    {
        Success,
        Partial,
        Failure
    }

    /// <summary>
    /// Inbound is 1 and Outbound is 2. default(Direction) is 0, which has no name.
    /// </summary>
    internal enum Direction
    {
        Inbound = 1,
        Outbound
    }

    internal interface IRecordDecryptor : IRecordCipher, oiryi, IDisposable
    {
        void Decrypt(aonjs record);
    }

    /// <summary>
    /// ReadWrite = 3 is Read | 2, and ReadExecute = 5 is Read | 4. Bits 2 and 4 have no names of
    /// their own. HasFlag(Read) is true for both combined values.
    /// </summary>
    [Flags]
    internal enum AccessFlags
    {
        None = 0,
        Read = 1,
        ReadWrite = 3,
        ReadExecute = 5
    }

    internal interface IAsyncClosable
    {
        Task CloseAsync();
    }

    /// <summary>
    /// The one-byte TLS record content type, running 20 to 23. RecordKind repeats these values and
    /// adds Unknown = 0.
    /// </summary>
    internal enum RecordContentType : byte
    {
        ChangeCipherSpec = 20,
        Alert,
        Handshake,
        ApplicationData
    }

    /// <summary>
    /// A mutable struct of four ints that is copied by value. Changing a copy leaves the original
    /// unchanged.
    /// </summary>
    internal struct ValueQuad
    {
        public int First;

        public int Second;

        public int Third;

        public int Fourth;
    }

    /// <summary>
    /// Mirrors the Socket API and adds Negotiate, Renegotiate, Unprotect and TLS state such as
    /// Session, Cipher, ApplicationProtocol and both certificate chains. The Begin/End pairs follow
    /// the IAsyncResult pattern, so each End call takes the IAsyncResult returned by its matching
    /// Begin call. Timeout, SendTimeout and ReceiveTimeout are separate settable values.
    /// </summary>
    internal interface ITlsSocket : IDisposable, IAsyncClosable
    {
        event EventHandler<TlsDebugEventArgs> Debug;

        System.Net.Sockets.Socket InnerSocket { get; }

        int Timeout { get; set; }

        int SendTimeout { get; set; }

        int ReceiveTimeout { get; set; }

        EndPoint RemoteEndPoint { get; }

        EndPoint LocalEndPoint { get; }

        Rebex.Net.SocketInformation Information { get; }

        bool Connected { get; }

        int Available { get; }

        string ServerName { get; }

        TlsSession Session { get; }

        TlsCipher Cipher { get; }

        string ApplicationProtocol { get; }

        CertificateChain ServerCertificate { get; }

        CertificateChain ClientCertificate { get; }

        bool IsSecure { get; }

        TlsConnectionEnd Entity { get; }

        TlsCompressionMethod Compression { get; }

        TlsParameters Parameters { get; set; }

        TlsDebugLevel DebugLevel { get; set; }

        ILogWriter LogWriter { get; set; }

        ISocketFactory Factory { get; }

        SocketState GetConnectionState();

        bool Poll(int microSeconds, SocketSelectMode mode);

        int Send(byte[] buffer);

        int Send(byte[] buffer, SocketFlags socketFlags);

        int Send(byte[] buffer, int size, SocketFlags socketFlags);

        int Send(byte[] buffer, int offset, int size);

        int Send(ArraySegment<byte> buffer);

        int Receive(byte[] buffer);

        int Receive(byte[] buffer, SocketFlags socketFlags);

        int Receive(byte[] buffer, int size, SocketFlags socketFlags);

        int Receive(byte[] buffer, int offset, int size);

        int Receive(ArraySegment<byte> buffer);

        void Negotiate();

        void Unprotect();

        void Renegotiate();

        void Connect(EndPoint remoteEP);

        void Connect(string serverName, int serverPort);

        IAsyncResult BeginConnect(EndPoint remoteEP, AsyncCallback callback, object state);

        IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state);

        void EndConnect(IAsyncResult asyncResult);

        int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags);

        IAsyncResult BeginSend(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state);

        int EndSend(IAsyncResult asyncResult);

        int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags);

        IAsyncResult BeginReceive(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state);

        int EndReceive(IAsyncResult asyncResult);

        IAsyncResult BeginNegotiate(AsyncCallback callback, object state);

        void EndNegotiate(IAsyncResult asyncResult);

        object GetOption(object key);

        void Shutdown(SocketShutdown how);

        void Close();

        string ConnectionName { get; set; }
    }

    /// <summary>
    /// Store takes a gvmsy, and Find looks one up by an oriok&lt;byte&gt; id.
    /// </summary>
    internal interface ISessionTicketStore : IDisposable
    {
        void Store(gvmsy ticket);

        gvmsy Find(oriok<byte> id);
    }

    internal enum LifecycleState
    {
        Created,
        Starting,
        Running,
        Stopped
    }

    /// <summary>
    /// The SOCKS5 address type byte: 1 is an IPv4 address, 3 a length-prefixed domain name and 4 an
    /// IPv6 address. Value 2 has no member.
    /// </summary>
    internal enum SocksAddressType : byte
    {
        IPv4 = 1,
        DomainName = 3,
        IPv6 = 4
    }

    /// <summary>
    /// Unknown is 0, so an outcome that was never set reads as Unknown rather than Valid.
    /// </summary>
    internal enum ValidationOutcome
    {
        Unknown,
        Valid,
        Invalid,
        Revoked
    }

    /// <summary>
    /// Const casts let these two numbers be used as SshChannelExtendedDataMode values, whether or
    /// not that enum names them.
    /// </summary>
    internal static class ExtendedDataModes
    {
        public const SshChannelExtendedDataMode Mode2 = (SshChannelExtendedDataMode)2;

        public const SshChannelExtendedDataMode Mode42 = (SshChannelExtendedDataMode)42;
    }

    internal enum Verbosity
    {
        Low,
        Normal,
        High
    }

    /// <summary>
    /// SetKeys and GetKeys exchange a saccp. SetSequence accepts any ISequenceValue, including an
    /// ISequenceCounter.
    /// </summary>
    internal interface IRecordCipher : oiryi, IDisposable
    {
        void SetKeys(saccp keys);

        saccp GetKeys();

        void SetSequence(ISequenceValue sequence);
    }

    /// <summary>
    /// KeyShareGroups, Ciphers and ServerName can be replaced, while Certificates is get-only.
    /// HasCertificates reports whether any are present without enumerating them.
    /// </summary>
    internal interface ITlsOptions
    {
        pinlo<oyoep> KeyShareGroups { get; set; }

        pinlo<TlsCipher> Ciphers { get; set; }

        jfxph<aiqai> Certificates { get; }

        bool HasCertificates { get; }

        string ServerName { get; set; }

        bool ValidateCiphers();

        bool ValidateGroups();
    }

    internal interface ISequenceValue
    {
        ulong Value { get; }
    }

    internal enum RetryPolicy
    {
        None,
        Once,
        Always
    }

    /// <summary>
    /// The second Write overload passes a byte range inside data as an offset and a count, not a
    /// sliced array.
    /// </summary>
    internal interface ILogTarget
    {
        LogLevel Level { get; }

        void Write(LogLevel level, string area, string message);

        void Write(LogLevel level, string area, string message, byte[] data, int offset, int count);
    }

    /// <summary>
    /// The one-byte TLS 1.3 PSK mode: 0 uses the PSK alone, 1 adds a Diffie-Hellman exchange.
    /// </summary>
    internal enum PskKeyExchangeMode : byte
    {
        PskOnly,
        PskWithDhe
    }

    /// <summary>
    /// Values 0, 1, 3 to 6 and 15 have names. A cast of 2, or of 7 to 14, yields an unnamed value.
    /// </summary>
    internal enum Category
    {
        Category0,
        Category1,
        Category3 = 3,
        Category4,
        Category5,
        Category6,
        Category15 = 15
    }

    internal enum Priority
    {
        Low,
        Normal,
        High
    }

    /// <summary>
    /// Each IdN has the value N, from 1 to 27. No member is 0.
    /// </summary>
    internal enum IdentifierCode
    {
        Id1 = 1,
        Id2,
        Id3,
        Id4,
        Id5,
        Id6,
        Id7,
        Id8,
        Id9,
        Id10,
        Id11,
        Id12,
        Id13,
        Id14,
        Id15,
        Id16,
        Id17,
        Id18,
        Id19,
        Id20,
        Id21,
        Id22,
        Id23,
        Id24,
        Id25,
        Id26,
        Id27
    }

    /// <summary>
    /// Task-based versions of the negotiate, send and receive calls. Each ArraySegment carries its
    /// own offset and count.
    /// </summary>
    internal interface IAsyncTlsSocket : ITlsSocket, IDisposable, IAsyncClosable
    {
        Task NegotiateAsync();

        Task<int> SendAsync(ArraySegment<byte> buffer);

        Task<int> ReceiveAsync(ArraySegment<byte> buffer);

        Task ShutdownAsync();
    }

    internal interface ISocketOwner
    {
        bool IsConnected();

        ISocket Socket { get; }
    }

    /// <summary>
    /// The relation FindFirst and FindLast on IStructureNode use to choose which related node to
    /// search. Self is 0 and therefore the default.
    /// </summary>
    internal enum NodeRelation
    {
        Self,
        Parent,
        Child,
        Sibling,
        Descendant,
        Ancestor
    }

    /// <summary>
    /// There is one Accept overload per visitor type, sixteen in all, and each returns
    /// mocji&lt;yqptc&gt;. Overload resolution picks one at compile time from the visitor's static
    /// type, not its runtime type. Parent is wrapped in pinlo&lt;IStructureNode&gt;. Release sits
    /// beside Dispose.
    /// </summary>
    internal interface IStructureNode : IDisposable
    {
        NodeKind Kind { get; }

        mxtxm Tag { get; }

        long Length { get; }

        IEnumerable<IStructureNode> Children { get; }

        pinlo<IStructureNode> Parent { get; }

        IEnumerable<qjkuv> Annotations { get; }

        pinlo<qbajy> Value { get; }

        mocji<yqptc> Accept(nkprs visitor);

        mocji<yqptc> Accept(jzsog visitor);

        mocji<yqptc> Accept(zdnlu visitor);

        mocji<yqptc> Accept(ihyjz visitor);

        mocji<yqptc> Accept(rvmoo visitor);

        mocji<yqptc> Accept(zysks visitor);

        mocji<yqptc> Accept(fkldc visitor);

        mocji<yqptc> Accept(fotkh visitor);

        mocji<yqptc> Accept(otvzq visitor);

        mocji<yqptc> Accept(amzdh visitor);

        mocji<yqptc> Accept(civcw visitor);

        mocji<yqptc> Accept(ulvqj visitor);

        mocji<yqptc> Accept(ncueq visitor);

        mocji<yqptc> Accept(mwntm visitor);

        mocji<yqptc> Accept(ccmcw visitor);

        mocji<yqptc> Accept(dqgzj visitor);

        pinlo<qbajy> FindFirst(NodeRelation relation);

        pinlo<qbajy> FindLast(NodeRelation relation);

        void Release();
    }

    internal enum ActivityState
    {
        Inactive,
        Active
    }

    /// <summary>
    /// Same overload pair as IRecordCipherFactory, but it returns IRecordEncryptor.
    /// </summary>
    internal interface IRecordEncryptorFactory : htqfx, IDisposable
    {
        IRecordEncryptor CreateEncryptor(Tls13Suite suite, gnxsr keys, byzto options);

        IRecordEncryptor CreateEncryptor(Tls13Suite suite, gnxsr keys);
    }

    /// <summary>
    /// With T = byte it has the same shape as IAsyncTlsSocket.SendAsync and ReceiveAsync, so either
    /// method group converts to this delegate.
    /// </summary>
    internal delegate Task<int> AsyncSegmentHandler<T>(ArraySegment<T> segment);

    /// <summary>
    /// CreateAlgorithm takes the PrivateKeyInfo type that Load returns, so the two calls chain from
    /// a puiuo source and password to a bezsw.
    /// </summary>
    internal interface IPrivateKeyLoader
    {
        PrivateKeyInfo Load(puiuo source, string password);

        bezsw CreateAlgorithm(PrivateKeyInfo key);
    }

    internal interface IPacketCounter
    {
        ulong Count { get; }
    }

    /// <summary>
    /// Same values as RecordContentType plus Unknown = 0, so default(RecordKind) is Unknown.
    /// </summary>
    internal enum RecordKind : byte
    {
        Unknown,
        ChangeCipherSpec = 20,
        Alert,
        Handshake,
        ApplicationData
    }

    /// <summary>
    /// Connect is synchronous and takes an int timeout, while closing is asynchronous through
    /// IAsyncClosable.
    /// </summary>
    internal interface IConnectionFactory : IAsyncClosable
    {
        ffjxr Connect(rqixl endpoint, int timeout, ILogTarget logger, tgtrv options);
    }

    internal enum FeatureMode
    {
        Auto,
        Enabled,
        Disabled
    }

    /// <summary>
    /// Roots and detached nodes can each be created with or without a hobna source. CreateChild
    /// takes a parent and an mxtxm tag, the same type IStructureNode.Tag exposes.
    /// </summary>
    internal interface IStructureNodeFactory : IDisposable
    {
        IStructureNode CreateRoot(int capacity, ILogTarget logger);

        IStructureNode CreateDetached(int capacity, ILogTarget logger);

        IStructureNode CreateRoot(int capacity, hobna source, ILogTarget logger);

        IStructureNode CreateDetached(int capacity, hobna source, ILogTarget logger);

        IStructureNode CreateChild(IStructureNode parent, mxtxm tag);

        IStructureNode CreateChild(IStructureNode parent, mxtxm tag, hobna source);
    }

    /// <summary>
    /// There are three AreEqual overloads: raw tags with mdkdr options, nodes with mdkdr options,
    /// and nodes with a qjkuv context.
    /// </summary>
    internal interface IStructureComparer
    {
        bool AreEqual(mxtxm first, mxtxm second, mdkdr options);

        bool AreEqual(IStructureNode first, IStructureNode second, mdkdr options);

        bool AreEqual(IStructureNode first, IStructureNode second, qjkuv context);
    }

    /// <summary>
    /// A struct whose array fields are references. Copying a KeyMaterial copies the references, not
    /// the arrays, so changing Key through one copy shows through every other copy.
    /// </summary>
    internal struct KeyMaterial
    {
        public string Label;

        public byte[] Key;

        public byte[] IV;

        public byte[] Salt;
    }

    /// <summary>
    /// GetHashAlgorithm maps a suite to its hash. The two Create overloads build a schedule from
    /// either a suite or a hash directly, and IsSupported reports whether a suite can be used.
    /// </summary>
    internal interface IKeyScheduleFactory : IDisposable
    {
        IKeySchedule Create(Tls13Suite suite);

        IKeySchedule Create(HashingAlgorithmId hashAlgorithm);

        bool IsSupported(Tls13Suite suite);

        HashingAlgorithm CreateHashAlgorithm(HashingAlgorithmId hashAlgorithm);

        HashingAlgorithmId GetHashAlgorithm(Tls13Suite suite);
    }

    internal interface ITlsSessionCache
    {
        void Store(byte[] id, TlsSession session);

        TlsSession Load(byte[] id);
    }

    /// <summary>
    /// Encrypt takes a qdsle, while both decryptor interfaces take aonjs. Outgoing and incoming
    /// records are different types.
    /// </summary>
    internal interface IRecordEncryptor : IRecordCipher, oiryi, IDisposable
    {
        void Encrypt(qdsle record);
    }

    internal interface IKeyDeriver : IDisposable
    {
        ychtv DeriveKey(oriok<byte> secret, KeyDerivationParameters parameters);
    }

    /// <summary>
    /// Some explicit values repeat. Code30, Code30B and Code30C are all 30, and the member after
    /// each is 31. Code60 to Code60D are all 60, with Code61 and Code61B both 61. Members with
    /// equal values compare equal, ToString for 30 may give any of the names sharing it, and a
    /// switch cannot list two of them as cases. Code90 starts a run that ends at Code100 = 100.
    /// </summary>
    internal enum StatusByte : byte
    {
        Code1 = 1,
        Code2,
        Code3,
        Code4,
        Code5,
        Code6,
        Code7,
        Code20 = 20,
        Code21,
        Code30 = 30,
        Code31,
        Code30B = 30,
        Code31B,
        Code32,
        Code33,
        Code34,
        Code30C = 30,
        Code31C,
        Code50 = 50,
        Code51,
        Code52,
        Code53,
        Code60 = 60,
        Code60B = 60,
        Code60C = 60,
        Code61,
        Code60D = 60,
        Code61B,
        Code63 = 63,
        Code64,
        Code65,
        Code66,
        Code80 = 80,
        Code81,
        Code82,
        Code90 = 90,
        Code91,
        Code92,
        Code93,
        Code94,
        Code95,
        Code96,
        Code97,
        Code98,
        Code99,
        Code100
    }

    /// <summary>
    /// DecodeFirst and DecodeLast both read oriok&lt;byte&gt; and return pinlo&lt;aiqai&gt;. Create
    /// builds an aiqai from a jbdjr kind and a qbajy value.
    /// </summary>
    internal interface IEntryCodec : itrip, IDisposable
    {
        aiqai Create(jbdjr kind, qbajy value);

        pinlo<aiqai> DecodeFirst(oriok<byte> data);

        pinlo<aiqai> DecodeLast(oriok<byte> data);
    }

    /// <summary>
    /// Items go in through Enqueue or EnqueueAsync. DequeueAsync can be cancelled through its
    /// CancellationToken, and Drain returns the items as a T[].
    /// </summary>
    internal interface IAsyncQueue<T> : IDisposable
    {
        void Enqueue(T item);

        Task EnqueueAsync(T item);

        Task<T> DequeueAsync(CancellationToken cancellationToken);

        T[] Drain();
    }
}
