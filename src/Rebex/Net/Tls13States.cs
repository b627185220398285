/*
 * Declares the TLS 1.3 handshake states for the client and server roles, an enumeration naming
 * each state kind, and a policy interface that judges moves between states. Every state derives
 * from HandshakeState. The two start states are built from a bare connection id, and every later
 * state is built from the state before it, copying its connection id and log writer. A handshake
 * is therefore a chain of state objects that report under one connection id and one log unless a
 * link changes them. Each state constructor also receives the factory, the message parser and the
 * services its parameters name.
 */
using hqclv;

namespace Rebex.Net
{
	internal interface IHandshakeStateFactory
	{
	}

	internal interface IHandshakeState
	{
	}

	/// <summary>
	/// Decides which handshake steps and messages are allowed.
	/// </summary>
	internal interface ITransitionPolicy
	{
		/// <summary>
		/// Judges a move between two state kinds caused by a message of the given type; it needs
		/// only kinds, not state instances.
		/// </summary>
		bool IsKindTransitionAllowed(HandshakeStateKind currentKind, HandshakeStateKind nextKind, HandshakeType messageType);

		/// <summary>
		/// Makes the same judgement as the kind check, but on state instances, which also carry the
		/// connection id and log.
		/// </summary>
		bool IsStateTransitionAllowed(IHandshakeState currentState, IHandshakeState nextState, HandshakeType messageType);

		/// <summary>
		/// Unlike the two checks above, it receives the whole message rather than just its type, so
		/// a policy can look at the message's content.
		/// </summary>
		bool IsMessageAllowed(IHandshakeState currentState, IHandshakeState nextState, HandshakeMessage message);
	}

	/// <summary>
	/// Members take implicit values in the order written. The nine client kinds are 0 to 8
	/// (ClientStart 0, ClientClosed 8) and the nine server kinds are 9 to 17 (ServerStart 9,
	/// ServerConnected 17). Inserting or reordering members renumbers any kind stored or compared
	/// as an integer.
	/// </summary>
	internal enum HandshakeStateKind
	{
		ClientStart,
		ClientWaitServerHello,
		ClientWaitEncryptedExtensions,
		ClientWaitCertificate,
		ClientWaitCertificateVerify,
		ClientWaitFinished,
		ClientWaitCertificateOrRequest,
		ClientConnected,
		ClientClosed,
		ServerStart,
		ServerReceivedClientHello,
		ServerNegotiated,
		ServerWaitEndOfEarlyData,
		ServerWaitFlight2,
		ServerWaitCertificateVerify,
		ServerWaitCertificate,
		ServerWaitFinished,
		ServerConnected
	}

	/// <summary>
	/// A state of a handshake; a following state keeps the connection id and log of the state before it.
	/// </summary>
	internal abstract class HandshakeState : IHandshakeState
	{
		/// <summary>
		/// Used by the start states: ConnectionId is set and Log stays null until assigned.
		/// </summary>
		protected HandshakeState(int connectionId)
		{
			ConnectionId = connectionId;
		}

		/// <summary>
		/// previousState must not be null, because its members are read directly. The Log reference
		/// is copied, so both states write to the same writer object, but assigning Log later on
		/// one state does not change the other.
		/// </summary>
		protected HandshakeState(HandshakeState previousState)
		{
			ConnectionId = previousState.ConnectionId;
			Log = previousState.Log;
		}

		/// <summary>
		/// The setter is private, so only the constructors and SetConnectionId change the id.
		/// </summary>
		public int ConnectionId { get; private set; }

		public ILogWriter Log { get; set; }

		/// <summary>
		/// Changes only this state. States constructed from it afterwards copy the new id; states
		/// made earlier keep the old one.
		/// </summary>
		public void SetConnectionId(int connectionId)
		{
			ConnectionId = connectionId;
		}
	}

	/// <summary>
	/// One of the two chain starts, together with ServerStartState: it takes a connection id
	/// instead of a previous state.
	/// </summary>
	internal class ClientStartState : HandshakeState
	{
		public ClientStartState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, int connectionId, SystemClock clock, IHelloExtensionsProvider helloExtensionsProvider, ITicketSecretsProvider ticketSecretsProvider, IPskBinderComputer pskBinderComputer)
			: base(connectionId)
		{
		}
	}

	internal class ClientWaitServerHelloState : HandshakeState
	{
		public ClientWaitServerHelloState(IHandshakeStateFactory factory, HandshakeState previousState, IHandshakeMessageParser messageParser, IHelloExtensionsProvider helloExtensionsProvider, ICryptoProvider cryptoProvider, IHandshakeSecretsProvider handshakeSecretsProvider, IPskBinderComputer pskBinderComputer, ITlsEventSink eventSink)
			: base(previousState)
		{
		}
	}

	internal class ClientWaitEncryptedExtensionsState : HandshakeState
	{
		public ClientWaitEncryptedExtensionsState(IHandshakeStateFactory factory, HandshakeState previousState, IHandshakeMessageParser messageParser, ITlsEventSink eventSink)
			: base(previousState)
		{
		}
	}

	internal class ClientWaitCertificateState : HandshakeState
	{
		public ClientWaitCertificateState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, HandshakeState previousState)
			: base(previousState)
		{
		}
	}

	internal class ClientWaitCertificateVerifyState : HandshakeState
	{
		/// <summary>
		/// The only state constructor here that takes a HandshakeStateKind, passed in by whoever
		/// creates it.
		/// </summary>
		public ClientWaitCertificateVerifyState(IHandshakeStateFactory factory, HandshakeState previousState, IHandshakeMessageParser messageParser, HandshakeStateKind nextKind)
			: base(previousState)
		{
		}
	}

	internal class ClientWaitFinishedState : HandshakeState
	{
		public ClientWaitFinishedState(IHandshakeStateFactory factory, HandshakeState previousState, IHandshakeMessageParser messageParser, IServerCertificateVerifier serverCertificateVerifier, ITlsEventSink eventSink)
			: base(previousState)
		{
		}
	}

	internal class ClientWaitCertificateOrRequestState : HandshakeState
	{
		public ClientWaitCertificateOrRequestState(IHandshakeStateFactory factory, HandshakeState previousState, IHandshakeMessageParser messageParser, IHandshakeSecretsProvider handshakeSecretsProvider, IClientAuthenticationHandler clientAuthenticationHandler, IServerCertificateVerifier serverCertificateVerifier, ITlsEventSink eventSink)
			: base(previousState)
		{
		}
	}

	internal class ClientConnectedState : HandshakeState
	{
		public ClientConnectedState(IHandshakeStateFactory factory, HandshakeState previousState, IHandshakeMessageParser messageParser, IHandshakeSecretsProvider handshakeSecretsProvider, IServerCertificateVerifier serverCertificateVerifier, IClientAuthenticationHandler clientAuthenticationHandler, ITicketSecretsProvider ticketSecretsProvider, ITlsEventSink eventSink)
			: base(previousState)
		{
		}
	}

	internal class ClientClosedState : HandshakeState
	{
		public ClientClosedState(IHandshakeStateFactory factory, HandshakeState previousState, IHandshakeMessageParser messageParser)
			: base(previousState)
		{
		}
	}

	/// <summary>
	/// Server counterpart of ClientStartState; every other server state is built from a previous
	/// state.
	/// </summary>
	internal class ServerStartState : HandshakeState
	{
		public ServerStartState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, int connectionId)
			: base(connectionId)
		{
		}
	}

	internal class ServerReceivedClientHelloState : HandshakeState
	{
		public ServerReceivedClientHelloState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, HandshakeState previousState, ICryptoProvider cryptoProvider, ISessionTicketStore sessionTicketStore, IClientHelloValidator clientHelloValidator)
			: base(previousState)
		{
		}
	}

	internal class ServerNegotiatedState : HandshakeState
	{
		public ServerNegotiatedState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, HandshakeState previousState, SystemClock clock, IHelloExtensionsProvider helloExtensionsProvider, IHandshakeSecretsProvider handshakeSecretsProvider, ICryptoProvider cryptoProvider, IClientCertificateVerifier clientCertificateVerifier, IServerAuthenticationHandler serverAuthenticationHandler, IPskBinderComputer pskBinderComputer, ITlsEventSink eventSink)
			: base(previousState)
		{
		}
	}

	internal class ServerWaitEndOfEarlyDataState : HandshakeState
	{
		public ServerWaitEndOfEarlyDataState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, HandshakeState previousState)
			: base(previousState)
		{
		}
	}

	internal class ServerWaitFlight2State : HandshakeState
	{
		public ServerWaitFlight2State(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, HandshakeState previousState)
			: base(previousState)
		{
		}
	}

	internal class ServerWaitCertificateVerifyState : HandshakeState
	{
		public ServerWaitCertificateVerifyState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, HandshakeState previousState, IClientCertificateVerifier clientCertificateVerifier, ITlsEventSink eventSink)
			: base(previousState)
		{
		}
	}

	internal class ServerWaitCertificateState : HandshakeState
	{
		public ServerWaitCertificateState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, HandshakeState previousState, IServerAuthenticationHandler serverAuthenticationHandler, IHandshakeSecretsProvider handshakeSecretsProvider, ITlsEventSink eventSink)
			: base(previousState)
		{
		}
	}

	internal class ServerWaitFinishedState : HandshakeState
	{
		public ServerWaitFinishedState(IHandshakeStateFactory factory, IHandshakeMessageParser messageParser, HandshakeState previousState, IHandshakeSecretsProvider handshakeSecretsProvider, ISessionTicketStore sessionTicketStore)
			: base(previousState)
		{
		}
	}

	internal class ServerConnectedState : HandshakeState
	{
		public ServerConnectedState(IHandshakeStateFactory factory, HandshakeState previousState, IHandshakeMessageParser messageParser)
			: base(previousState)
		{
		}
	}
}
