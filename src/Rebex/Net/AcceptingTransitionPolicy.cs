/*
 * Implements ITransitionPolicy by approving every handshake kind change, every state change and
 * every message: each of the three checks returns true without looking at its arguments.
 */
using hqclv;

namespace Rebex.Net
{
	/// <summary>
	/// Accepts all state transitions
	/// </summary>
	internal class AcceptingTransitionPolicy : ITransitionPolicy
	{
		public bool IsKindTransitionAllowed(HandshakeStateKind currentKind, HandshakeStateKind nextKind, HandshakeType messageType)
		{
			return true;
		}

		public bool IsStateTransitionAllowed(IHandshakeState currentState, IHandshakeState nextState, HandshakeType messageType)
		{
			return true;
		}

		public bool IsMessageAllowed(IHandshakeState currentState, IHandshakeState nextState, HandshakeMessage message)
		{
			return true;
		}
	}
}
