/*
 * Builds the handshake state objects for TLS client and server connections and wires each one with
 * its services. The constructor resolves every service once. It takes the service from the
 * TlsServices overrides when one is present; otherwise it constructs a built-in one, often from
 * services resolved before it. It then fills a map from HandshakeStateKind to a creator method.
 * CreateClientState, CreateServerState and CreateNextState look up the creator for a kind and call
 * it with the previous state and a TlsServices instance. Each creator prefers a service from that
 * instance over the factory's resolved one. Dispose releases the resolved services and empties the
 * map, after which every public creation method fails its disposal check.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using hqclv;

namespace Rebex.Net
{
	/// <summary>
	/// Creates client and server handshake states using the given service overrides or the built-in services.
	/// </summary>
	internal class HandshakeStateFactory : IHandshakeStateFactory, IDisposable
	{
		private readonly IKeyAgreementProvider _keyAgreementProvider;
		private readonly IServerCertificateVerifier _serverCertificateVerifier;
		/// <summary>
		/// Maps each supported state kind to the instance method that builds it. A creator receives
		/// the state being left (null for start states) and the TlsServices of the current call.
		/// </summary>
		private readonly ConcurrentDictionary<HandshakeStateKind, Func<HandshakeState, TlsServices, HandshakeState>> _stateCreators;
		private readonly HkdfProvider _hkdfProvider;
		private readonly IHandshakeMessageParser _messageParser;
		private readonly ICryptoProvider _cryptoProvider;
		private readonly IHandshakeSecretsProvider _handshakeSecretsProvider;
		private readonly IRandomGenerator _randomGenerator;
		private readonly IHelloExtensionsProvider _helloExtensionsProvider;
		private readonly IClientAuthenticationHandler _clientAuthenticationHandler;
		private readonly IServerAuthenticationHandler _serverAuthenticationHandler;
		private readonly ITicketSecretsProvider _ticketSecretsProvider;
		private readonly IPskBinderComputer _pskBinderComputer;
		private readonly ISessionTicketStore _sessionTicketStore;
		private readonly IClientCertificateVerifier _clientCertificateVerifier;
		private readonly IClientHelloValidator _clientHelloValidator;
		private readonly ITlsEventSink _eventSink;
		/// <summary>
		/// Set only after Dispose(bool) returns, and checked by ThrowIfDisposed at the top of each
		/// public creation method.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="HandshakeStateFactory"/> class with the specified overrides.
		/// </summary>
		/// <param name="servicesOverrides">Overrides that will be used instead of the built-in services.</param>
		public HandshakeStateFactory(TlsServices servicesOverrides)
		{
			// Resolved first because several defaults built further down take this generator as an
			// argument: the secrets providers, the authentication handlers and the binder
			// computer.
			_randomGenerator = servicesOverrides.RandomGenerator.ValueOr(new CryptoRandomGenerator());
			_cryptoProvider = servicesOverrides.CryptoProvider.ValueOr(new DefaultCryptoProvider());
			_hkdfProvider = servicesOverrides.HkdfProvider.ValueOr(new HkdfProvider());
			_keyAgreementProvider = servicesOverrides.KeyAgreementProvider.ValueOr(new KeyAgreementProvider());
			// The default depends on the four fields assigned above, so this line must stay after
			// them. An override ignores those fields entirely.
			_handshakeSecretsProvider = servicesOverrides.HandshakeSecretsProvider.ValueOr(new HandshakeSecretsProvider(_randomGenerator, _hkdfProvider, _cryptoProvider, _keyAgreementProvider));
			_helloExtensionsProvider = servicesOverrides.HelloExtensionsProvider.ValueOr(new HelloExtensionsProvider());
			// When no override is given, the client and server authentication handlers are two
			// separate AuthenticationHandler instances that share the same generator and crypto
			// provider.
			_clientAuthenticationHandler = servicesOverrides.ClientAuthenticationHandler.ValueOr(new AuthenticationHandler(_randomGenerator, _cryptoProvider));
			_serverAuthenticationHandler = servicesOverrides.ServerAuthenticationHandler.ValueOr(new AuthenticationHandler(_randomGenerator, _cryptoProvider));
			// Likewise, the server and client verifiers are separate CertificateVerifier instances
			// unless overridden.
			_serverCertificateVerifier = servicesOverrides.ServerCertificateVerifier.ValueOr(new CertificateVerifier());
			_clientCertificateVerifier = servicesOverrides.ClientCertificateVerifier.ValueOr(new CertificateVerifier());
			_clientHelloValidator = servicesOverrides.ClientHelloValidator.ValueOr(new ClientHelloValidator());
			// The default parser covers ten handshake message types; see
			// CreateDefaultMessageParser.
			_messageParser = servicesOverrides.MessageParser.ValueOr(CreateDefaultMessageParser());
			// The default is built from the already resolved _handshakeSecretsProvider, so this
			// line must follow that assignment.
			_ticketSecretsProvider = servicesOverrides.TicketSecretsProvider.ValueOr(new TicketSecretsProvider(_randomGenerator, _cryptoProvider, _handshakeSecretsProvider, SessionCacheFactory.CreateDefault()));
			// The default store is built on _ticketSecretsProvider, so this line must come after
			// that assignment.
			_sessionTicketStore = servicesOverrides.SessionTicketStore.ValueOr(new BoundedSessionTicketStore(new SessionTicketFactory(_ticketSecretsProvider, new SystemClock()), 100, 50));
			_pskBinderComputer = servicesOverrides.PskBinderComputer.ValueOr(new PskBinderComputer(_cryptoProvider, _randomGenerator));
			// Without an override, events go to NullTlsEventSink.Instance, a shared instance that
			// Dispose does not touch.
			_eventSink = servicesOverrides.EventSink.ValueOr(NullTlsEventSink.Instance);

			// Every entry is a method group bound to this instance, so each creator reads this
			// factory's resolved fields. A kind missing here cannot be created.
			var stateCreators = new Dictionary<HandshakeStateKind, Func<HandshakeState, TlsServices, HandshakeState>>
			{
				{ HandshakeStateKind.ClientStart, CreateClientStartState },
				{ HandshakeStateKind.ClientWaitServerHello, CreateClientWaitServerHelloState },
				{ HandshakeStateKind.ClientWaitEncryptedExtensions, CreateClientWaitEncryptedExtensionsState },
				{ HandshakeStateKind.ClientWaitCertificate, CreateClientWaitCertificateState },
				{ HandshakeStateKind.ClientWaitCertificateVerify, CreateClientWaitCertificateVerifyState },
				{ HandshakeStateKind.ClientWaitFinished, CreateClientWaitFinishedState },
				{ HandshakeStateKind.ClientWaitCertificateOrRequest, CreateClientWaitCertificateOrRequestState },
				{ HandshakeStateKind.ClientConnected, CreateClientConnectedState },
				{ HandshakeStateKind.ClientClosed, CreateClientClosedState },
				{ HandshakeStateKind.ServerStart, CreateServerStartState },
				{ HandshakeStateKind.ServerReceivedClientHello, CreateServerReceivedClientHelloState },
				{ HandshakeStateKind.ServerNegotiated, CreateServerNegotiatedState },
				{ HandshakeStateKind.ServerWaitEndOfEarlyData, CreateServerWaitEndOfEarlyDataState },
				{ HandshakeStateKind.ServerWaitFlight2, CreateServerWaitFlight2State },
				{ HandshakeStateKind.ServerWaitCertificateVerify, CreateServerWaitCertificateVerifyState },
				{ HandshakeStateKind.ServerWaitCertificate, CreateServerWaitCertificateState },
				{ HandshakeStateKind.ServerWaitFinished, CreateServerWaitFinishedState },
				{ HandshakeStateKind.ServerConnected, CreateServerConnectedState }
			};
			// The entries are copied into the concurrent map, which Dispose later clears.
			_stateCreators = new ConcurrentDictionary<HandshakeStateKind, Func<HandshakeState, TlsServices, HandshakeState>>(stateCreators);
			_disposed = false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HandshakeStateFactory"/> class with the built-in services.
		/// </summary>
		public HandshakeStateFactory() : this(DefaultServices) { }

		/// <summary>
		/// Uses DefaultServices, so every service comes from it or, where it supplies none, from
		/// this factory's resolved fields.
		/// </summary>
		public IHandshakeState CreateClientState(int connectionId, ILogWriter log)
		{
			return CreateClientState(connectionId, DefaultServices, log);
		}

		public IHandshakeState CreateServerState(int connectionId, ILogWriter log)
		{
			return CreateServerState(connectionId, DefaultServices, log);
		}

		/// <summary>
		/// Creates the initial state of a client handshake.
		/// </summary>
		public virtual IHandshakeState CreateClientState(int connectionId, TlsServices services, ILogWriter log)
		{
			// Fails before any state is built once the factory is disposed.
			ThrowIfDisposed();
			if (log == null)
				throw new ArgumentNullException("log");

			// A start state has no predecessor, so null is passed. The ClientStart creator ignores
			// it and returns a ClientStartState, so the as-cast yields that same object.
			var state = CreateState(null, HandshakeStateKind.ClientStart, services) as ClientStartState;
			// Replaces the placeholder id that the creator passed to the constructor.
			state.SetConnectionId(connectionId);
			state.Log = log;
			return state;
		}

		/// <summary>
		/// Creates the initial state of a server handshake.
		/// </summary>
		public IHandshakeState CreateServerState(int connectionId, TlsServices services, ILogWriter log)
		{
			ThrowIfDisposed();
			if (log == null)
				throw new ArgumentNullException("log");

			// Same flow as the client path, using ServerStart; the placeholder id is replaced just
			// below.
			var state = CreateState(null, HandshakeStateKind.ServerStart, services) as ServerStartState;
			state.SetConnectionId(connectionId);
			state.Log = log;
			return state;
		}

		/// <summary>
		/// Creates the state of the given kind that follows the current state.
		/// </summary>
		public virtual IHandshakeState CreateNextState(IHandshakeState currentState, HandshakeStateKind kind)
		{
			// Uses DefaultServices, not the services given when the previous state was created.
			// Overrides passed to an earlier call affect only the state built by that call.
			ThrowIfDisposed();
			// The cast throws InvalidCastException when currentState is an IHandshakeState that
			// does not derive from HandshakeState. A null currentState passes through to the
			// creator.
			return CreateState((HandshakeState)currentState, kind, DefaultServices);
		}

		/// <summary>
		/// Creates the state of the given kind that follows the current state, using the given services.
		/// </summary>
		public IHandshakeState CreateNextState(IHandshakeState currentState, HandshakeStateKind kind, TlsServices services)
		{
			ThrowIfDisposed();
			// The services argument applies to this one state only. The creator falls back to the
			// factory's field for each service the argument holds no value for.
			return CreateState((HandshakeState)currentState, kind, services);
		}

		public void Dispose()
		{
			// A second call returns at once, so the services are disposed only once after a
			// successful Dispose.
			if (_disposed)
				return;

			Dispose(true);
			// Marked only after Dispose(true) returns. If a service throws while disposing, the
			// factory stays unmarked and a later Dispose runs the whole sequence again.
			_disposed = true;
		}

		protected virtual void Dispose(bool disposing)
		{
			// With false, nothing is released, because all the work below disposes managed service
			// objects.
			if (!disposing)
				return;

			// Each service in this list is disposed whether it was built here or supplied as an
			// override, so overrides pass into the factory's ownership. States created earlier
			// still hold references to these same objects.
			_keyAgreementProvider.Dispose();
			_serverCertificateVerifier.Dispose();
			_clientCertificateVerifier.Dispose();
			_hkdfProvider.Dispose();
			_cryptoProvider.Dispose();
			_handshakeSecretsProvider.Dispose();
			_randomGenerator.Dispose();
			_helloExtensionsProvider.Dispose();
			_clientAuthenticationHandler.Dispose();
			_serverAuthenticationHandler.Dispose();
			_ticketSecretsProvider.Dispose();
			_pskBinderComputer.Dispose();
			_sessionTicketStore.Dispose();

			// After this, CreateState would find no creator for any kind, but the public methods
			// stop earlier at ThrowIfDisposed.
			_stateCreators.Clear();
		}

		protected virtual void ThrowIfDisposed()
		{
			// GetType() gives the runtime type, so a subclass passes its own type rather than
			// HandshakeStateFactory.
			if (_disposed)
				DisposalGuard.ThrowDisposed(GetType());
		}

		// =======
		// Helpers

		private IHandshakeState CreateState(HandshakeState previousState, HandshakeStateKind kind, TlsServices services)
		{
			Func<HandshakeState, TlsServices, HandshakeState> creator;
			// The result of TryGetValue is ignored. For a kind with no entry, creator stays null
			// and the next line throws NullReferenceException.
			_stateCreators.TryGetValue(kind, out creator);
			return creator(previousState, services);
		}

		private static IHandshakeMessageParser CreateDefaultMessageParser()
		{
			// One parser per key, ten handshake types in all.
			var parsers = new Dictionary<HandshakeType, IHandshakeMessageParser>
			{
				{ HandshakeType.Certificate, new CertificateMessageParser() },
				{ HandshakeType.CertificateRequest, new CertificateRequestMessageParser() },
				{ HandshakeType.CertificateVerify, new CertificateVerifyMessageParser() },
				{ HandshakeType.ClientHello, new ClientHelloMessageParser() },
				{ HandshakeType.ServerHello, new ServerHelloMessageParser() },
				{ HandshakeType.EncryptedExtensions, new EncryptedExtensionsMessageParser() },
				{ HandshakeType.EndOfEarlyData, new EndOfEarlyDataMessageParser() },
				{ HandshakeType.Finished, new FinishedMessageParser() },
				{ HandshakeType.KeyUpdate, new KeyUpdateMessageParser() },
				{ HandshakeType.NewSessionTicket, new NewSessionTicketMessageParser() }
			};

			// This parser becomes _messageParser and is shared by every state this factory creates
			// without a parser override.
			return new CompositeHandshakeMessageParser(new ConcurrentDictionary<HandshakeType, IHandshakeMessageParser>(parsers));
		}

		/// <summary>
		/// previousState is not used, because start states are built without a predecessor.
		/// </summary>
		private HandshakeState CreateClientStartState(HandshakeState previousState, TlsServices services)
		{
			// -1 is passed as the connection id; CreateClientState sets the real one afterwards.
			return new ClientStartState(this, services.MessageParser.ValueOr(_messageParser), -1, new SystemClock(), services.HelloExtensionsProvider.ValueOr(_helloExtensionsProvider), services.TicketSecretsProvider.ValueOr(_ticketSecretsProvider), services.PskBinderComputer.ValueOr(_pskBinderComputer));
		}

		/// <summary>
		/// From here on, each creator passes along the state being left and resolves each service
		/// from the call's TlsServices first, then from the factory field.
		/// </summary>
		private HandshakeState CreateClientWaitServerHelloState(HandshakeState previousState, TlsServices services)
		{
			return new ClientWaitServerHelloState(this, previousState, services.MessageParser.ValueOr(_messageParser), services.HelloExtensionsProvider.ValueOr(_helloExtensionsProvider), services.CryptoProvider.ValueOr(_cryptoProvider), services.HandshakeSecretsProvider.ValueOr(_handshakeSecretsProvider), services.PskBinderComputer.ValueOr(_pskBinderComputer), services.EventSink.ValueOr(_eventSink));
		}

		private HandshakeState CreateClientWaitEncryptedExtensionsState(HandshakeState previousState, TlsServices services)
		{
			return new ClientWaitEncryptedExtensionsState(this, previousState, services.MessageParser.ValueOr(_messageParser), services.EventSink.ValueOr(_eventSink));
		}

		private HandshakeState CreateClientWaitCertificateState(HandshakeState previousState, TlsServices services)
		{
			// The argument order differs here: the parser comes before previousState, as in most
			// server creators.
			return new ClientWaitCertificateState(this, services.MessageParser.ValueOr(_messageParser), previousState);
		}

		private HandshakeState CreateClientWaitCertificateVerifyState(HandshakeState previousState, TlsServices services)
		{
			// The only creator that passes a state kind to its state; ClientWaitFinished is fixed
			// here.
			return new ClientWaitCertificateVerifyState(this, previousState, services.MessageParser.ValueOr(_messageParser), HandshakeStateKind.ClientWaitFinished);
		}

		private HandshakeState CreateClientWaitFinishedState(HandshakeState previousState, TlsServices services)
		{
			return new ClientWaitFinishedState(this, previousState, services.MessageParser.ValueOr(_messageParser), services.ServerCertificateVerifier.ValueOr(_serverCertificateVerifier), services.EventSink.ValueOr(_eventSink));
		}

		private HandshakeState CreateClientWaitCertificateOrRequestState(HandshakeState previousState, TlsServices services)
		{
			return new ClientWaitCertificateOrRequestState(this, previousState, services.MessageParser.ValueOr(_messageParser), services.HandshakeSecretsProvider.ValueOr(_handshakeSecretsProvider), services.ClientAuthenticationHandler.ValueOr(_clientAuthenticationHandler), services.ServerCertificateVerifier.ValueOr(_serverCertificateVerifier), services.EventSink.ValueOr(_eventSink));
		}

		private HandshakeState CreateClientConnectedState(HandshakeState previousState, TlsServices services)
		{
			return new ClientConnectedState(this, previousState, services.MessageParser.ValueOr(_messageParser), services.HandshakeSecretsProvider.ValueOr(_handshakeSecretsProvider), services.ServerCertificateVerifier.ValueOr(_serverCertificateVerifier), services.ClientAuthenticationHandler.ValueOr(_clientAuthenticationHandler), services.TicketSecretsProvider.ValueOr(_ticketSecretsProvider), services.EventSink.ValueOr(_eventSink));
		}

		private HandshakeState CreateClientClosedState(HandshakeState previousState, TlsServices services)
		{
			return new ClientClosedState(this, previousState, services.MessageParser.ValueOr(_messageParser));
		}

		private HandshakeState CreateServerStartState(HandshakeState previousState, TlsServices services)
		{
			// The -1 id is overwritten by SetConnectionId in CreateServerState before the state is
			// returned.
			return new ServerStartState(this, services.MessageParser.ValueOr(_messageParser), -1);
		}

		private HandshakeState CreateServerReceivedClientHelloState(HandshakeState previousState, TlsServices services)
		{
			return new ServerReceivedClientHelloState(this, services.MessageParser.ValueOr(_messageParser), previousState, services.CryptoProvider.ValueOr(_cryptoProvider), services.SessionTicketStore.ValueOr(_sessionTicketStore), services.ClientHelloValidator.ValueOr(_clientHelloValidator));
		}

		private HandshakeState CreateServerNegotiatedState(HandshakeState previousState, TlsServices services)
		{
			// Gets its own new SystemClock, as ClientStartState does; this factory offers no way
			// to override the clock through TlsServices.
			return new ServerNegotiatedState(this, services.MessageParser.ValueOr(_messageParser), previousState, new SystemClock(), services.HelloExtensionsProvider.ValueOr(_helloExtensionsProvider), services.HandshakeSecretsProvider.ValueOr(_handshakeSecretsProvider), services.CryptoProvider.ValueOr(_cryptoProvider), services.ClientCertificateVerifier.ValueOr(_clientCertificateVerifier), services.ServerAuthenticationHandler.ValueOr(_serverAuthenticationHandler), services.PskBinderComputer.ValueOr(_pskBinderComputer), services.EventSink.ValueOr(_eventSink));
		}

		private HandshakeState CreateServerWaitEndOfEarlyDataState(HandshakeState previousState, TlsServices services)
		{
			return new ServerWaitEndOfEarlyDataState(this, services.MessageParser.ValueOr(_messageParser), previousState);
		}

		private HandshakeState CreateServerWaitFlight2State(HandshakeState previousState, TlsServices services)
		{
			return new ServerWaitFlight2State(this, services.MessageParser.ValueOr(_messageParser), previousState);
		}

		private HandshakeState CreateServerWaitCertificateVerifyState(HandshakeState previousState, TlsServices services)
		{
			return new ServerWaitCertificateVerifyState(this, services.MessageParser.ValueOr(_messageParser), previousState, services.ClientCertificateVerifier.ValueOr(_clientCertificateVerifier), services.EventSink.ValueOr(_eventSink));
		}

		private HandshakeState CreateServerWaitCertificateState(HandshakeState previousState, TlsServices services)
		{
			return new ServerWaitCertificateState(this, services.MessageParser.ValueOr(_messageParser), previousState, services.ServerAuthenticationHandler.ValueOr(_serverAuthenticationHandler), services.HandshakeSecretsProvider.ValueOr(_handshakeSecretsProvider), services.EventSink.ValueOr(_eventSink));
		}

		private HandshakeState CreateServerWaitFinishedState(HandshakeState previousState, TlsServices services)
		{
			// Resolves the session ticket store the same way ServerReceivedClientHelloState does,
			// so both get the same object unless their calls pass different overrides.
			return new ServerWaitFinishedState(this, services.MessageParser.ValueOr(_messageParser), previousState, services.HandshakeSecretsProvider.ValueOr(_handshakeSecretsProvider), services.SessionTicketStore.ValueOr(_sessionTicketStore));
		}

		private HandshakeState CreateServerConnectedState(HandshakeState previousState, TlsServices services)
		{
			// The parameter order here is (this, previousState, parser), unlike the other server
			// creators.
			return new ServerConnectedState(this, previousState, services.MessageParser.ValueOr(_messageParser));
		}

		/// <summary>
		/// Built with the parameterless TlsServices constructor and shared by all instances. As a
		/// static field, it is initialized before the parameterless constructor reads it.
		/// </summary>
		private static readonly TlsServices DefaultServices = new TlsServices();
	}
}
