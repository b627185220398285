using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Rebex.Net
{
	/// <summary>
	/// A connection-oriented socket the HTTP and TLS layers run over.
	/// </summary>
	internal interface ISocket : IDisposable
	{
		EndPoint RemoteEndPoint { get; }

		int Timeout { get; set; }

		void Connect(string host, int port);

		Stream GetStream();

		/// <summary>
		/// True when a read would not block: data has arrived or the peer has closed.
		/// </summary>
		bool Poll(int microSeconds);
	}

	internal interface ISocketFactory
	{
		ISocket CreateSocket();
	}

	/// <summary>
	/// Creates plain TCP sockets.
	/// </summary>
	internal class TcpSocketFactory : ISocketFactory
	{
		public ISocket CreateSocket()
		{
			return new TcpSocket();
		}
	}

	/// <summary>
	/// A plain TCP connection.
	/// </summary>
	internal class TcpSocket : ISocket
	{
		private readonly Socket _socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
		private NetworkStream _stream;

		public EndPoint RemoteEndPoint
		{
			get
			{
				IPEndPoint endPoint = (IPEndPoint)_socket.RemoteEndPoint;
				return endPoint.Address.IsIPv4MappedToIPv6 ? new IPEndPoint(endPoint.Address.MapToIPv4(), endPoint.Port) : endPoint;
			}
		}

		public int Timeout
		{
			get { return _socket.ReceiveTimeout; }
			set { _socket.ReceiveTimeout = _socket.SendTimeout = value; }
		}

		public void Connect(string host, int port)
		{
			_socket.Connect(host, port);
		}

		public Stream GetStream()
		{
			if (_stream == null)
				_stream = new NetworkStream(_socket, true);
			return _stream;
		}

		public bool Poll(int microSeconds)
		{
			return _socket.Poll(microSeconds, SelectMode.SelectRead);
		}

		public void Dispose()
		{
			_socket.Dispose();
		}
	}
}
