// Stand-in for Anti-Cheat Toolkit's obscured types (namespace CodeStage.AntiCheat.ObscuredTypes),
// written from the game's calls: plain value wrappers with the implicit conversions and ToString the
// code uses. Nothing tampers with memory here, so the cheat-detected events are never raised.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		public static event Action onCheatingDetected;

		/// <summary>
		/// The value is kept in clear here. Anti-Cheat Toolkit instead keeps it encrypted in
		/// memory.
		/// </summary>
		private int m_iValue;

		public static implicit operator ObscuredInt(int iValue) { return new ObscuredInt { m_iValue = iValue }; }
		public static implicit operator int(ObscuredInt pValue) { return pValue.m_iValue; }
		public override string ToString() { return m_iValue.ToString(); }
	}

	public struct ObscuredLong
	{
		public static event Action onCheatingDetected;

		private long m_iValue;

		public static implicit operator ObscuredLong(long iValue) { return new ObscuredLong { m_iValue = iValue }; }
		public static implicit operator long(ObscuredLong pValue) { return pValue.m_iValue; }
		public override string ToString() { return m_iValue.ToString(); }
	}

	public struct ObscuredFloat
	{
		private float m_fValue;

		public static implicit operator ObscuredFloat(float fValue) { return new ObscuredFloat { m_fValue = fValue }; }
		public static implicit operator float(ObscuredFloat pValue) { return pValue.m_fValue; }
		public override string ToString() { return m_fValue.ToString(); }
	}

	public struct ObscuredBool
	{
		private bool m_bValue;

		public static implicit operator ObscuredBool(bool bValue) { return new ObscuredBool { m_bValue = bValue }; }
		public static implicit operator bool(ObscuredBool pValue) { return pValue.m_bValue; }
		public override string ToString() { return m_bValue.ToString(); }
	}

	public struct ObscuredString
	{
		public static event Action onCheatingDetected;

		private string m_sValue;

		public static implicit operator ObscuredString(string sValue) { return new ObscuredString { m_sValue = sValue }; }
		public static implicit operator string(ObscuredString pValue) { return pValue.m_sValue; }
		public override string ToString() { return m_sValue; }
	}
}
