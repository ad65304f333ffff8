/*
 * Caches one AndroidJavaClass per wrapper type T, built on first access from the Java class name
 * that T reports; assigning Wrapper replaces the cached handle.
 */
using UnityEngine;

namespace BridaBex.Wrappers
{
	public abstract class RenrenorWrapperTemplate<T> where T : RenrenorWrapperTemplate<T>, new()
	{
		protected abstract string GetClassName();

        private static AndroidJavaClass m_pWrapper = null;
        public static AndroidJavaClass Wrapper 
		{
			get
	        {
	        	if (m_pWrapper == null)
	            {
					// GetClassName is an instance method, so a temporary T is created only to read
					// the name.
					string s = new T().GetClassName();
	                m_pWrapper = new AndroidJavaClass(s);
	            }

	        	return m_pWrapper;
	        }
    
	        set 
			{ 
				m_pWrapper = value; 
			}
    	}
    }
}
