using System;

namespace Rebex.Net
{
	/// <summary>
	/// Handshake message together with the key schedule it belongs to.
	/// Disposes the key schedule and the message only when it owns them.
	/// </summary>
	internal sealed class HandshakeMessageContext : IDisposable
	{
		#region Data

		private readonly HandshakeMessage _message;

		private readonly bool _ownsMessage;

		private readonly Option<KeySchedule> _keySchedule;

		private bool _disposed;

		private string _description;

		#endregion

		public HandshakeMessageContext(HandshakeMessage handshakeMessage, Option<KeySchedule> keySchedule, bool ownKeySchedule = false, bool ownMessage = false)
		{
			// Option is a reference type here, so a null Option is rejected separately from an
			// empty one.
			if (handshakeMessage == null)
				throw new ArgumentNullException("handshakeMessage");
			if (keySchedule == null)
				throw new ArgumentNullException("keySchedule");

			OwnsKeySchedule = ownKeySchedule;
			_message = handshakeMessage;
			_ownsMessage = ownMessage;
			// An owned key schedule is cloned, so disposing this context never disposes the
			// caller's instance; an unowned one is shared by reference.
			_keySchedule = OptionExtensions.Map<KeySchedule, KeySchedule>(keySchedule, schedule => ownKeySchedule ? schedule.Clone() : schedule);
			// The description is captured once at construction and is not refreshed if the message
			// changes.
			_description = handshakeMessage.GetDescription();
			_disposed = false;
		}

		/// <summary>
		/// Gets whether the key schedule is disposed together with this instance.
		/// </summary>
		public bool OwnsKeySchedule { get; private set; }

		public HandshakeMessage Message
		{
			get
			{
				ThrowIfDisposed();
				return _message;
			}
		}

		public Option<KeySchedule> KeySchedule
		{
			get
			{
				ThrowIfDisposed();
				return _keySchedule;
			}
		}

		public string Description
		{
			get
			{
				ThrowIfDisposed();
				return _description;
			}
		}

		/// <summary>
		/// Hands the ownership of the key schedule over to the caller.
		/// </summary>
		public void ReleaseKeySchedule()
		{
			ThrowIfDisposed();
			// Only the flag changes: the caller takes on disposal, while this context keeps
			// handing out the same schedule until it is disposed.
			OwnsKeySchedule = false;
		}

		public void Dispose()
		{
			if (_disposed) return;

			if (OwnsKeySchedule)
			{
				// An empty Option disposes nothing.
				_keySchedule.Match(schedule => schedule.Dispose(), () => { });
			}

			if (_ownsMessage)
			{
				_message.Dispose();
			}

			// The flag is set only after both disposals, so if one throws, a later Dispose call
			// tries again.
			_disposed = true;
		}

		private void ThrowIfDisposed()
		{
			if (_disposed)
				DisposalGuard.ThrowDisposed(GetType());
		}
	}
}
