using System;

namespace Solmevio.Patterns
{
	/// <summary>
	/// Singleton of a plain C# class. The subclass registers itself in m_pInstance (its constructor
	/// calls its own ResolveSingleton); GetInstance creates the instance when there is none.
	/// </summary>
	public abstract class SingletonClass<T> where T : SingletonClass<T>
	{
		#region Fields
		protected static T m_pInstance;
		#endregion

		#region Properties
		/// <summary>
		/// The instance, created when there is none.
		/// </summary>
		public static T Instance
		{
			get { return GetInstance(); }
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Returns the instance, creating it when there is none.
		/// </summary>
		public static T GetInstance()
		{
			if (m_pInstance == null)
			{
				// The constructor of the subclass may register itself; else the new object is kept here.
				T pInstance = (T)Activator.CreateInstance(typeof(T), true);
				if (m_pInstance == null)
				{
					m_pInstance = pInstance;
				}
			}
			return m_pInstance;
		}

		/// <summary>
		/// Whether an instance exists, without creating one.
		/// </summary>
		public static bool HasInstance()
		{
			return m_pInstance != null;
		}
		#endregion
	}
}
