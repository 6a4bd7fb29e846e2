// Stand-in for Unity's UNET networking (UnityEngine.Networking): the members that the game calls,
// doing the real work over TCP on this machine. The host in the game's code is a placeholder: the
// setting DOMINO_SERVER_HOST (default 127.0.0.1) replaces the host of every connection.
// Wire format (little-endian), shared with the stand-in servers through NetworkFrame:
// a frame is [ushort payloadSize][short msgType][payload]; int 4 bytes, long 8, float 4,
// bool 1, string = ushort UTF-8 byte count + the bytes.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage _msg);

	//------------------------------------------------------------
	public class MsgType
	{
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Error = 34;
	}

	//------------------------------------------------------------
	public class Channels
	{
		public const int DefaultReliable = 0;
	}

	//------------------------------------------------------------
	public enum QosType
	{
		Unreliable = 0,
		ReliableSequenced = 5,
	}

	//------------------------------------------------------------
	public class ConnectionConfig
	{
		private List<QosType> mChannels = new List<QosType>();

		public uint DisconnectTimeout { get; set; }

		public byte AddChannel(QosType _value)
		{
			mChannels.Add(_value);
			return (byte)(mChannels.Count - 1);
		}
	}

	//------------------------------------------------------------
	public class NetworkMessage
	{
		public short msgType;
		public NetworkReader reader;
	}

	//------------------------------------------------------------
	public class NetworkWriter
	{
		internal byte[] mBuffer = new byte[64];
		internal int mPosition;

		public void StartMessage(short _msgType)
		{
			mPosition = 0;
			BinaryPrimitives.WriteUInt16LittleEndian(Reserve(2), 0);
			BinaryPrimitives.WriteInt16LittleEndian(Reserve(2), _msgType);
		}

		public void FinishMessage()
		{
			BinaryPrimitives.WriteUInt16LittleEndian(mBuffer, (ushort)(mPosition - 4));
		}

		public void Write(int _value)
		{
			BinaryPrimitives.WriteInt32LittleEndian(Reserve(4), _value);
		}

		public void Write(long _value)
		{
			BinaryPrimitives.WriteInt64LittleEndian(Reserve(8), _value);
		}

		public void Write(float _value)
		{
			BinaryPrimitives.WriteSingleLittleEndian(Reserve(4), _value);
		}

		public void Write(bool _value)
		{
			Reserve(1)[0] = (byte)(_value ? 1 : 0);
		}

		public void Write(string _value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(_value ?? string.Empty);
			BinaryPrimitives.WriteUInt16LittleEndian(Reserve(2), (ushort)bytes.Length);
			bytes.CopyTo(Reserve(bytes.Length));
		}

		private Span<byte> Reserve(int _count)
		{
			if (mPosition + _count > mBuffer.Length)
			{
				Array.Resize(ref mBuffer, Math.Max(mBuffer.Length * 2, mPosition + _count));
			}
			Span<byte> span = mBuffer.AsSpan(mPosition, _count);
			mPosition += _count;
			return span;
		}
	}

	//------------------------------------------------------------
	public class NetworkReader
	{
		private byte[] mBuffer;
		private int mPosition;

		public NetworkReader(byte[] _buffer)
		{
			mBuffer = _buffer;
		}

		public int ReadInt32()
		{
			return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
		}

		public long ReadInt64()
		{
			return BinaryPrimitives.ReadInt64LittleEndian(Take(8));
		}

		public float ReadSingle()
		{
			return BinaryPrimitives.ReadSingleLittleEndian(Take(4));
		}

		public bool ReadBoolean()
		{
			return Take(1)[0] != 0;
		}

		public string ReadString()
		{
			int count = BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
			return Encoding.UTF8.GetString(Take(count));
		}

		private ReadOnlySpan<byte> Take(int _count)
		{
			ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(mBuffer, mPosition, _count);
			mPosition += _count;
			return span;
		}
	}

	//------------------------------------------------------------
	// Frames on a stream, for the client below and the stand-in servers.
	public static class NetworkFrame
	{
		// false at the end of the stream (or when the other side drops it)
		public static bool ReadFrame(Stream _stream, out short _msgType, out byte[] _payload)
		{
			_msgType = 0;
			_payload = null;
			byte[] header = new byte[4];
			if (!ReadAll(_stream, header))
			{
				return false;
			}
			_msgType = BinaryPrimitives.ReadInt16LittleEndian(header.AsSpan(2));
			_payload = new byte[BinaryPrimitives.ReadUInt16LittleEndian(header)];
			return ReadAll(_stream, _payload);
		}

		public static void Write(Stream _stream, NetworkWriter _writer)
		{
			_stream.Write(_writer.mBuffer, 0, _writer.mPosition);
		}

		private static bool ReadAll(Stream _stream, byte[] _buffer)
		{
			try
			{
				_stream.ReadExactly(_buffer);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}
	}

	//------------------------------------------------------------
	// One TCP connection. A background thread connects and reads; the messages wait in a queue
	// until the frame loop calls DispatchAll, which hands them to the handlers on the main thread.
	public class NetworkClient
	{
		private const int sConnectTimeout = 3000;
		private static List<NetworkClient> sClients = new List<NetworkClient>();

		private Dictionary<short, NetworkMessageDelegate> mHandlers = new Dictionary<short, NetworkMessageDelegate>();
		private Queue<NetworkMessage> mQueue = new Queue<NetworkMessage>();
		private object mLock = new object();
		private TcpClient mTcp;
		private NetworkStream mStream;

		public bool Configure(ConnectionConfig _config, int _maxConnections)
		{
			return true;
		}

		public void RegisterHandler(short _msgType, NetworkMessageDelegate _handler)
		{
			mHandlers[_msgType] = _handler;
		}

		public void UnregisterHandler(short _msgType)
		{
			mHandlers.Remove(_msgType);
		}

		public void Connect(string _serverIp, int _serverPort)
		{
			string host = Environment.GetEnvironmentVariable("DOMINO_SERVER_HOST");
			if (string.IsNullOrEmpty(host))
			{
				host = "127.0.0.1";
			}
			TcpClient tcp = new TcpClient();
			lock (mLock)
			{
				mTcp = tcp;
			}
			lock (sClients)
			{
				if (!sClients.Contains(this))
				{
					sClients.Add(this);
				}
			}
			Thread thread = new Thread(() => Run(tcp, host, _serverPort));
			thread.IsBackground = true;
			thread.Start();
		}

		public bool ReconnectToNewHost(string _serverIp, int _serverPort)
		{
			Disconnect();
			Connect(_serverIp, _serverPort);
			return true;
		}

		public bool SendWriter(NetworkWriter _writer, int _channelId)
		{
			NetworkStream stream = mStream;
			if (stream == null)
			{
				return false;
			}
			try
			{
				NetworkFrame.Write(stream, _writer);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		// as UNET: a local disconnect gives the handlers no Disconnect message
		public void Disconnect()
		{
			TcpClient tcp;
			lock (mLock)
			{
				tcp = mTcp;
				mTcp = null;
				mStream = null;
				mQueue.Clear();
			}
			if (tcp != null)
			{
				tcp.Close();
			}
		}

		public void Shutdown()
		{
			Disconnect();
			mHandlers.Clear();
			lock (sClients)
			{
				sClients.Remove(this);
			}
		}

		// called by the frame loop once a frame, on the main thread
		public static void DispatchAll()
		{
			foreach (NetworkClient client in LiveClients())
			{
				NetworkMessage msg;
				while ((msg = client.Dequeue()) != null)
				{
					NetworkMessageDelegate handler;
					if (!client.mHandlers.TryGetValue(msg.msgType, out handler))
					{
						continue;
					}
					try
					{
						handler(msg);
					}
					catch (Exception e)
					{
						Console.WriteLine(e);
					}
				}
			}
		}

		// a fresh start of the engine: every live client is shut down
		public static void ShutdownAll()
		{
			foreach (NetworkClient client in LiveClients())
			{
				client.Shutdown();
			}
		}

		//------------------------------------------------------------
		private static NetworkClient[] LiveClients()
		{
			lock (sClients)
			{
				return sClients.ToArray();
			}
		}

		private NetworkMessage Dequeue()
		{
			lock (mLock)
			{
				return mQueue.Count > 0 ? mQueue.Dequeue() : null;
			}
		}

		// queues the message only while _tcp is still this client's connection
		private bool Enqueue(TcpClient _tcp, short _msgType, byte[] _payload)
		{
			lock (mLock)
			{
				if (mTcp != _tcp)
				{
					return false;
				}
				NetworkMessage msg = new NetworkMessage();
				msg.msgType = _msgType;
				msg.reader = new NetworkReader(_payload);
				mQueue.Enqueue(msg);
				return true;
			}
		}

		private void Run(TcpClient _tcp, string _host, int _port)
		{
			bool isConnected;
			try
			{
				isConnected = _tcp.ConnectAsync(_host, _port).Wait(sConnectTimeout);
			}
			catch (Exception)
			{
				isConnected = false;
			}
			NetworkStream stream = null;
			lock (mLock)
			{
				if (isConnected && mTcp == _tcp)
				{
					stream = _tcp.GetStream();
					mStream = stream;
				}
			}
			if (stream != null && Enqueue(_tcp, MsgType.Connect, new byte[0]))
			{
				short msgType;
				byte[] payload;
				try
				{
					while (NetworkFrame.ReadFrame(stream, out msgType, out payload) && Enqueue(_tcp, msgType, payload))
					{
					}
				}
				catch (ObjectDisposedException)
				{
				}
			}
			// the server closed the stream, or the connect failed (UNET: a connect timeout gives Disconnect)
			lock (mLock)
			{
				if (Enqueue(_tcp, MsgType.Disconnect, new byte[0]))
				{
					mTcp = null;
					mStream = null;
				}
			}
			_tcp.Close();
		}
	}
}

namespace UnityEngine.Networking.Match
{
	// Only keeps the namespace present: the game names it in a using line and calls nothing in it.
	internal static class MatchNamespace
	{
	}
}
