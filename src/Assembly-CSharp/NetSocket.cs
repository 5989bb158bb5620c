/*
 * Keeps a TCP connection to the game server alive across scene loads and relays its messages to
 * Net_ST. Outgoing text is sent with a trailing '\0'. Incoming bytes arrive in an async receive
 * callback, are split at '\0' and queued under a lock, and Update drains that queue one message
 * per frame through Receive. STATE goes to CONNECTING in Connect, to MSGREADY when the CHUNK
 * message supplies ChunkKey or any reply arrives, and to MSGWAITING after a request is sent;
 * Update reports each change to Net_ST. Once ChunkKey is set, Send stamps a Chunk8 checksum into
 * requests and IsTrueChunk checks replies.
 */
using System;

using UnityEngine;

using System.Net;

using System.Net.Sockets;

using System.Text;

using System.Collections.Generic;



public class NetSocket : MonoBehaviour

{

	/// <summary>
	/// Holds notifications from Connect that Update passes to Net_ST on its next run.
	/// </summary>
	private class MSG_QUEUE_OBJ

	{

		public MSG_TYPE m_type;



		public string m_msg;



		public MSG_QUEUE_OBJ(MSG_TYPE _type, string _msg)

		{

			this.m_type = _type;

			this.m_msg = _msg;

		}

	}



	public SOCKET_STATE STATE;



	private SOCKET_STATE m_backupSS;



	/// <summary>
	/// Stays 0 until a CHUNK message arrives, and while it is 0 Send adds no checksum.
	/// </summary>
	private ushort ChunkKey;



	private Socket Sock;



	private float m_dtStack_heart;



	private float m_dtStack_connect;



	[HideInInspector]

	public string m_URL;



	/// <summary>
	/// Messages longer than 128 bytes arrive over several callbacks and are rebuilt in m_MergeBuff.
	/// </summary>
	private byte[] m_byBuff = new byte[128];



	private List<byte> m_MergeBuff = new List<byte>();



	/// <summary>
	/// Written by the receive callback and read by Update, so every access takes lock(m_MSG).
	/// </summary>
	private List<string> m_MSG = new List<string>(0);



	private List<MSG_QUEUE_OBJ> m_List_MSG_queue = new List<MSG_QUEUE_OBJ>();



	private void Awake()

	{

		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);

	}



	private void Start()

	{

	}



	private void OnApplicationQuit()

	{

		this.CloseSocket();

	}

	private void Update()

	{

        // While m_Must_DisConnect lies in the future, the whole frame is skipped: no reconnect, no
        // queue delivery, no receive.
        if (Net_ST.I.m_Must_DisConnect > System.DateTime.Now)
        {
            return;
        }


        if (this.Sock == null || !this.Sock.Connected)
        {

            this.STATE = SOCKET_STATE.DISCONNECT;

        }

		if (Application.internetReachability == NetworkReachability.NotReachable)

		{

			return;

		}

		// The countdown starts at 0, so the first attempt comes one frame later, then every 5
		// seconds. Each frame subtracts at most 0.1, so a 2-second stall counts as only 0.1.
		if (this.STATE == SOCKET_STATE.DISCONNECT && this.m_dtStack_connect < 0f)

		{

			this.Connect();

			this.m_dtStack_connect = 5f;

		}

		this.m_dtStack_connect -= Math.Min(Time.unscaledDeltaTime, 0.1f);

		while (this.m_List_MSG_queue.Count > 0)

		{

			Net_ST.I.SYSTEM_MESSAGE(this.m_List_MSG_queue[0].m_type, this.m_List_MSG_queue[0].m_msg);

			this.m_List_MSG_queue.RemoveAt(0);

		}

		// At most one server message is handled per frame.
		this.Receive();

		if (this.STATE == SOCKET_STATE.MSGREADY)

		{

			Net_ST.I.Get_Sand_Msg();

		}

		if (this.STATE != this.m_backupSS)

		{

			this.m_backupSS = this.STATE;

			Net_ST.I.SOCKET_MESSAGE(this.STATE);

		}

	}

	/// <summary>
	/// Ignored unless STATE is DISCONNECT. It blocks the calling thread up to 7 seconds waiting for
	/// the connection. On success STATE stays CONNECTING until Receive sees the CHUNK message.
	/// </summary>
	public void Connect()

	{

		if (this.STATE != SOCKET_STATE.DISCONNECT)

		{

			if (Net_ST.I.VIEW())

			{

                Debug.Log("Socket 이 이미 연결되었거나 연결되는 중입니다. 연결요청을 무시합니다.");

			}

			return;

		}

		if (Net_ST.I.VIEW())

		{

			Debug.Log("Socket 연결 시작");

		}

		this.STATE = SOCKET_STATE.CONNECTING;

		base.StartCoroutine(Net_ST.I.ConnectTimeOut());

		if (this.Sock != null)

		{

			this.Sock.Close();

			this.Sock = null;

		}

		this.m_URL = (Debug.isDebugBuild ? G.BuildSettings.ServerUrl_TEST : G.BuildSettings.ServerUrl_LIVE);

		IPAddress ipAddress = this.GetIpAddress(this.m_URL);

		// Falls back to IPv4 when lookup fails.
		AddressFamily family = (ipAddress != null) ? ipAddress.AddressFamily : AddressFamily.InterNetwork;

		this.Sock = new Socket(family, SocketType.Stream, ProtocolType.Tcp);

		try

		{

            if (Debug.isDebugBuild)
			{

                STM.I.ShowToast("[NET] " + this.m_URL + ":" + G.BuildSettings.ServerPort, string.Empty);

			}

			IAsyncResult asyncResult = this.Sock.BeginConnect(this.m_URL, G.BuildSettings.ServerPort, null, null);

			asyncResult.AsyncWaitHandle.WaitOne(7000, true);

			if (this.Sock.Connected)

			{

                if (Debug.isDebugBuild)

				{

					STM.I.ShowToast("[NET] Socket 연결 성공~!!", string.Empty);

				}

				if (Net_ST.I.VIEW())

				{

					Debug.Log("Socket 연결 성공~!!");

				}

				this.Sock.EndConnect(asyncResult);

				this.SetupRecieveCallback();

			}

			else

			{

				if (Application.internetReachability != NetworkReachability.NotReachable)

				{

					Net_ST.I.SetDisConnect(1f);

				}

				if (Debug.isDebugBuild)

				{

					STM.I.ShowToast("[NET] Socket 타임아웃...", string.Empty);

				}

				if (Net_ST.I.VIEW())

				{

					Debug.Log("Socket 연결 실패");

				}

				this.STATE = SOCKET_STATE.DISCONNECT;

				try

				{

					this.Sock.Close();

				}

				catch (Exception ex)

				{

					if (Net_ST.I.VIEW())

					{

						Debug.Log("[에러]ConnectCallback1 : " + ex.Message);

					}

				}

				this.Sock = null;

				// Queued rather than sent directly; Update delivers it on its next run.
				this.m_List_MSG_queue.Add(new MSG_QUEUE_OBJ(MSG_TYPE.SERVER_NOTFOUND, string.Empty));

			}

		}

		catch (Exception ex)

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("Socket 연결 실패 : " + ex.Message);

			}

			// STATE is still CONNECTING here, so CloseSocket does not take its early return and
			// actually closes the socket.
			this.CloseSocket();

			this.STATE = SOCKET_STATE.DISCONNECT;

		}

	}

	/// <summary>
	/// Returns the first IPv6 address if any; otherwise the last IPv4 address listed; null if
	/// lookup throws or nothing matches.
	/// </summary>
	private IPAddress GetIpAddress(string url)

	{

		IPAddress found = null;

		try

		{

			IPHostEntry hostEntry = Dns.GetHostEntry(url);

			IPAddress[] addressList = hostEntry.AddressList;

			for (int i = 0; i < addressList.Length; i++)

			{

				IPAddress address = addressList[i];

				if (address.AddressFamily == AddressFamily.InterNetworkV6)

				{

					found = address;

					break;

				}

				if (address.AddressFamily == AddressFamily.InterNetwork)

				{

					found = address;

				}

			}

		}

		catch (Exception ex)

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("GetIpAddress Failed : " + ex.Message);

			}

		}

		if (found == null && Net_ST.I.VIEW())

		{

			Debug.Log("GetIpAddress Result is null");

		}

		return found;

	}

	/// <summary>
	/// The callback can run on a worker thread, which is why Parseing queues messages under a lock.
	/// </summary>
	private void SetupRecieveCallback()

	{

		try

		{

			AsyncCallback callback = new AsyncCallback(this.GetRecievedData);

			this.Sock.BeginReceive(this.m_byBuff, 0, this.m_byBuff.Length, SocketFlags.None, callback, this);

		}

		catch (Exception ex)

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("[에러]SetupRecieveCallback : " + ex.Message);

			}

		}

	}

	public void GetRecievedData(IAsyncResult ar)

	{

		int received = 0;

		try

		{

			received = this.Sock.EndReceive(ar);

			byte[] chunk = new byte[received];

			Array.Copy(this.m_byBuff, chunk, received);

			this.m_MergeBuff.AddRange(chunk);

		}

		catch (ObjectDisposedException)

		{

		}

		catch

		{

		}

		// Zero bytes means the peer closed the connection or EndReceive threw, leaving received at
		// 0; both paths close the socket.
		if (received < 1)

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("Socket 종료 요청 수신");

			}

			this.CloseSocket();

			return;

		}

		// With "AB\0CD\0EF" buffered, "AB" and "CD" are parsed and "EF" waits for the rest of its
		// bytes.
		string merged = Encoding.UTF8.GetString(this.m_MergeBuff.ToArray());

		if (merged.IndexOf('\0') != -1)

		{

			string[] messages = merged.Substring(0, merged.LastIndexOf('\0')).Split('\0');

			for (int i = 0; i < messages.Length; i++)

			{

				string message = messages[i];

				if (message.Length != 0)

				{

					this.Parseing(message);

				}

			}

			// Removes bytes through the last zero byte, keeping any partial trailing message.
			this.m_MergeBuff.RemoveRange(0, this.m_MergeBuff.FindLastIndex(FindEnd) + 1);
        }

		if (this.Sock != null && this.Sock.Connected)

		{

			this.SetupRecieveCallback();

		}

	}



	public bool Is_Connect()

	{

		return this.Sock != null && this.Sock.Connected;

	}



	private static bool FindEnd(byte bk)

	{

		return bk == 0;
			
	}



	/// <summary>
	/// Does nothing when STATE is already DISCONNECT. Otherwise it shuts down a connected socket,
	/// closes it, and sets DISCONNECT even if closing threw.
	/// </summary>
	public void CloseSocket()

	{

		if (this.STATE == SOCKET_STATE.DISCONNECT)

		{

			return;

		}

		try

		{

			if (this.Sock != null && this.Sock.Connected)

			{

				this.Sock.Shutdown(SocketShutdown.Both);

				this.Sock.Close();

			}

			else if (this.Sock != null)

			{

				this.Sock.Close();

			}

			this.Sock = null;

			if (Net_ST.I.VIEW())

			{

				Debug.Log("Socket 종료 완료");

			}

		}

		catch (Exception ex)

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("Socket 종료 실패:" + ex.Message);

			}

		}

		this.STATE = SOCKET_STATE.DISCONNECT;

	}

	/// <summary>
	/// If the connection is not ready, this starts Connect and does not send the message. Returns
	/// the first field when a checksum was inserted, else empty.
	/// </summary>
	public string Send(string sandMsg)

	{

		string result = string.Empty;

		try

		{

			if (this.STATE != SOCKET_STATE.MSGREADY || this.Sock == null || !this.Sock.Connected)

			{

				this.Connect();

			}

			else

			{

				// "CMD|x|a|b" is sent as "CMD|" + Chunk8("a|b") + "|a|b", replacing the second
				// field. This needs a first '|' past index 0 and a second '|'.
				if (this.ChunkKey > 0)

				{

					int firstBar = sandMsg.IndexOf('|', 0);

					int secondBar = sandMsg.IndexOf('|', firstBar + 1);

					if (firstBar > 0 && secondBar > 0)

					{

						result = sandMsg.Substring(0, firstBar);

						string body = sandMsg.Substring(secondBar + 1);

						sandMsg = result + "|" + this.Chunk8(body) + "|" + body;

					}

				}

				this.Sock.Send(Encoding.UTF8.GetBytes(sandMsg + '\0'));

				// The "me" heartbeat neither changes STATE nor logs.
				if (!sandMsg.Equals("me"))

				{

					// When a reply is already awaited, this returns before the heartbeat timer is
					// reset.
					if (this.STATE == SOCKET_STATE.MSGWAITING)

					{

						return result;

					}

					this.STATE = SOCKET_STATE.MSGWAITING;

					if (Net_ST.I.VIEW())

					{

						Debug.Log("클라:" + sandMsg);

					}

				}

				this.m_dtStack_heart = 0f;

			}

		}

		catch (Exception ex)

		{

			this.CloseSocket();

			if (Net_ST.I.VIEW())

			{

				Debug.Log("[소켓] SandMsg 에러:" + ex.Message);

			}

		}

		return result;
    }

	/// <summary>
	/// "!" is dropped and "bye" is only logged; every other non-empty message is queued for
	/// Receive.
	/// </summary>
	private void Parseing(string _msg)

	{

		if (string.IsNullOrEmpty(_msg))

		{

			return;

		}

		if (_msg.Equals("!"))

		{

			return;

		}

		if (_msg.Equals("bye"))

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("서버:" + _msg);

			}

		}

		else

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("서버:" + _msg);

			}

			lock (this.m_MSG) this.m_MSG.Add(_msg);

		}

	}



	public bool Receive()

	{

		if (this.STATE == SOCKET_STATE.MSGREADY)

		{

			// The heartbeat counts scaled frame time only while MSGREADY, and sends "me" after 25
			// seconds without a request.
			this.m_dtStack_heart += Time.deltaTime;

			if (this.m_dtStack_heart > 25f)

			{

				this.Send("me");

				this.m_dtStack_heart = 0f;

			}

		}

		string text;

		lock (this.m_MSG)

		{

			if (this.m_MSG.Count <= 0)

			{

				return false;

			}

			text = this.m_MSG[0];

			this.m_MSG.RemoveAt(0);

		}

		if (text.Length > 6 && text.Substring(0, 6) == "CHUNK|")

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("청크:" + text);

			}

			// "CHUNK|1234" sets ChunkKey to 1234. ushort.Parse throws on non-numeric text or
			// values above 65535, and the exception is not caught here.
			this.ChunkKey = ushort.Parse(text.Substring(6));

			this.STATE = SOCKET_STATE.MSGREADY;

			Net_ST.I.SYSTEM_MESSAGE(MSG_TYPE.SERVER_CONNECT, string.Empty);

		}

		else if (text.Contains("ALERT|"))

		{

			// Takes the text after the last "ALERT|", so "x|ALERT|hello" gives "hello".
			string msg = text.Substring(text.LastIndexOf("ALERT|") + 6);

			Net_ST.I.SYSTEM_MESSAGE(MSG_TYPE.SERVER_ALERT, msg);

		}

		else if (text.Contains("PVP_M|"))

		{

			string msg = text.Substring(text.LastIndexOf("PVP_M|") + 6);

			Net_ST.I.SYSTEM_MESSAGE(MSG_TYPE.PVP_MSG, msg);

		}

		else

		{

			// Any other message counts as a reply: STATE returns to MSGREADY so Update calls
			// Get_Sand_Msg.
			this.STATE = SOCKET_STATE.MSGREADY;
            Net_ST.I.Receive_Parse(text);

        }

		return true;

	}



	/// <summary>
	/// The parser must sit just before the checksum field. It reads that token as a ushort and
	/// compares it with Chunk8 of the remaining text; a parse failure or a mismatch returns false.
	/// </summary>
	public bool IsTrueChunk(MSG_paser _parser)

	{

		try

		{

			ushort expected = ushort.Parse(_parser.NextToken());

			if (this.Chunk8(_parser.GetText()) != expected)

			{

				throw new Exception("Exception");

			}

		}

		catch

		{

			if (Net_ST.I.VIEW())

			{

				Debug.Log("메세지 오류[청크]");

			}

			return false;

		}

		return true;

	}



	/// <summary>
	/// Empty text gives 0. The seed is ChunkKey XOR ServerChunk. Walking UTF-8 bytes from last to
	/// first, a running shift adds each byte, and the byte shifted left by shift modulo 9 is XORed
	/// in. With seed 1 and "A" (65): shift becomes 66, 66 % 9 = 3, and hash = 1 ^ 520 = 521.
	/// </summary>
	private ushort Chunk8(string text)

	{

		byte[] bytes = Encoding.UTF8.GetBytes(text);

		if (bytes.Length == 0)

		{

			return 0;

		}

		int hash = this.ChunkKey ^ G.BuildSettings.ServerChunk;

		int i = bytes.Length - 1;

		int shift = hash;

		while (i >= 0)

		{

			hash ^= bytes[i] << (shift += bytes[i]) % 9;

			i--;

		}

		// & binds tighter than ^, so this is ((hash << 1) & 65535) ^ ((hash >> 1) & 65535); for
		// 521 that is 1042 ^ 260 = 1302.
		return (ushort)((hash << 1 & 65535) ^ hash >> 1 & 65535);

	}

}
