// Stand-in for UnityEngine.Networking.NetworkWriter / NetworkReader (UNET, not rebuilt): little-endian encoding, 7-bit packed uints, strings as packed (length + 1) then UTF-8 (0 = null).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking {
	/// <summary>
	/// Little-endian bytes are appended to a list and read back through a cursor that throws past
	/// the end. Strings take a packed length plus one, not UNET's two-byte length.
	/// </summary>
	public class NetworkWriter {
		readonly List<byte> buf = new List<byte>();
		public void Write(bool value) { buf.Add(value ? (byte)1 : (byte)0); }
		public void Write(byte value) { buf.Add(value); }
		public void Write(short value) { Write((ushort)value); }
		public void Write(ushort value) { buf.Add((byte)value); buf.Add((byte)(value >> 8)); }
		public void Write(int value) { Write((uint)value); }
		public void Write(uint value) { for (int i = 0; i < 32; i += 8) buf.Add((byte)(value >> i)); }
		public void Write(float value) { Write(BitConverter.SingleToUInt32Bits(value)); }
		public void Write(double value) { ulong v = BitConverter.DoubleToUInt64Bits(value); Write((uint)v); Write((uint)(v >> 32)); }
		public void Write(string value) {
			if (value == null) { WritePackedUInt32(0); return; }
			byte[] b = Encoding.UTF8.GetBytes(value);
			WritePackedUInt32((uint)b.Length + 1);
			buf.AddRange(b);
		}
		public void Write(Vector2 value) { Write(value.x); Write(value.y); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
		public void Write(GameObject value) {
			NetworkIdentity ni = value != null ? value.GetComponent<NetworkIdentity>() : null;
			Write(ni != null ? ni.netId : NetworkInstanceId.Invalid);
		}
		/// <summary>
		/// Seven bits per byte, low group first (300 gives 0xAC 0x02), unlike UNET, which keeps
		/// values up to 240 in one byte.
		/// </summary>
		public void WritePackedUInt32(uint value) {
			for (; value >= 0x80; value >>= 7) buf.Add((byte)(value | 0x80));
			buf.Add((byte)value);
		}
		public byte[] ToArray() { return buf.ToArray(); }
	}

	public class NetworkReader {
		readonly byte[] buf;
		int pos;
		public NetworkReader(byte[] buffer) { buf = buffer; }
		public byte ReadByte() {
			if (pos >= buf.Length) throw new IndexOutOfRangeException("NetworkReader: read past the end");
			return buf[pos++];
		}
		public bool ReadBoolean() { return ReadByte() != 0; }
		public ushort ReadUInt16() { return (ushort)(ReadByte() | ReadByte() << 8); }
		public short ReadInt16() { return (short)ReadUInt16(); }
		public uint ReadUInt32() { uint v = 0; for (int i = 0; i < 32; i += 8) v |= (uint)ReadByte() << i; return v; }
		public float ReadSingle() { return BitConverter.UInt32BitsToSingle(ReadUInt32()); }
		public string ReadString() {
			uint n = ReadPackedUInt32();
			if (n == 0) return null;
			int len = (int)n - 1;
			if (len > buf.Length - pos) throw new IndexOutOfRangeException("NetworkReader: string past the end");
			string s = Encoding.UTF8.GetString(buf, pos, len);
			pos += len;
			return s;
		}
		public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
		public uint ReadPackedUInt32() {
			uint v = 0;
			for (int shift = 0; ; shift += 7) {
				byte b = ReadByte();
				v |= (uint)(b & 0x7F) << shift;
				if (b < 0x80) return v;
			}
		}
	}
}
