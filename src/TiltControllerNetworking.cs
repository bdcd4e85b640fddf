/*
 * Sends and receives tilt packets over UDP on a fixed port. Each packet holds a uint sequence
 * number, a float angle and a bool for mouse button 0. A BinaryWriter and a BinaryReader share one
 * 1500-byte MemoryStream and its backing buffer, so sends and receives reuse the same bytes.
 * Received packets numbered below the next expected sequence number are dropped.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

class TiltControllerNetworking 
{
	/// <summary>
	/// Used both for the local bind and as the destination port.
	/// </summary>
	static readonly int _DefaultPort = 46000;
	
	private byte[] _Buffer;
	private MemoryStream _Stream;
	private BinaryReader _Reader;
	private BinaryWriter _Writer;
	
	private EndPoint _FromEndPoint;
	private IPEndPoint _TargetIP;

	private Socket _Socket;
	
	private uint _NextSequenceNumber;
	
	public bool HasReceivedPacket{get; private set;}

	public TiltControllerNetworking()
	{
		SequenceProfiler myProfiler = new SequenceProfiler();

		// GET A SOCKET
		_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
		myProfiler.MarkDuration("Init socket");

		// BIND IT TO AN ADDRESS
		IPEndPoint localIP = new IPEndPoint(IPAddress.Any, _DefaultPort);
		_Socket.Bind(localIP);
		myProfiler.MarkDuration("bind locally");
		
		// Non-blocking, so receiving is driven by polling Available instead of waiting.
		_Socket.Blocking = false;
				
		// The last argument makes the array visible, so GetBuffer returns it and the socket reads
		// into and sends from it directly.
		_Stream = new MemoryStream(new byte[1500], 0, 1500, true, true);
		_Buffer = _Stream.GetBuffer();
		myProfiler.MarkDuration("create stream");

		_Reader = new BinaryReader(_Stream);
		_Writer = new BinaryWriter(_Stream);
		myProfiler.MarkDuration("create reader writer");
		
		_FromEndPoint = new IPEndPoint(IPAddress.Any, 0);
		myProfiler.MarkDuration("new IPEndPoint");
		
		Debug.Log ("TiltControllerNetworking: " + myProfiler.GetLog());
	}
	
	public void SetTargetIPAddress(string inTargetIPAddress)
	{
		IPAddress targetIP;
		
		if (IPAddress.TryParse(inTargetIPAddress, out targetIP))
		{
			_TargetIP = new IPEndPoint(targetIP, _DefaultPort);
		}
		else 
		{
			// An unparsable address clears the target, which stops transmission.
			_TargetIP = null;	
		}
	}
	
	public void TransmitTiltAngle(float inTiltAngle)
	{
		if (_TargetIP != null)
		{
			_Stream.Position = 0;
			
			// Post-increment, so the first packet carries 0; the same counter also gates received
			// packets.
			_Writer.Write(_NextSequenceNumber++);
			_Writer.Write(inTiltAngle);
			_Writer.Write(Input.GetMouseButton(0));
			
			// Only the bytes written this time are sent: a 4-byte uint, a 4-byte float and a
			// 1-byte bool make 9 bytes.
			_Socket.SendTo(_Buffer, (int)_Stream.Position, SocketFlags.None, _TargetIP);
		}
	}

	public void ProcessAllPackets(Action<float, bool> inOnUpdate)
	{
		// Drains every queued datagram in one call.
		while(_Socket.Available > 0)
		{
			int messageSize = _Socket.ReceiveFrom(_Buffer, ref _FromEndPoint);
			
			if (messageSize > 0)
			{
				_Stream.Position = 0;
				uint receivedSequenceNumber = _Reader.ReadUInt32();
				
				// IGNORE OLD PACKETS
				if (receivedSequenceNumber >= _NextSequenceNumber)
				{
					_NextSequenceNumber = receivedSequenceNumber + 1;
					// Arguments are evaluated left to right, so the float is read before the bool,
					// matching the write order.
					inOnUpdate(_Reader.ReadSingle(), _Reader.ReadBoolean());
					HasReceivedPacket = true;
				}
			}
			else
			{
				break;
			}
		}
	}

	~TiltControllerNetworking()
	{
		_Writer.Dispose();
		_Reader.Dispose();
		_Stream.Dispose();
		_Socket.Dispose();
	}

};
