namespace Solmevio.Web
{
	/// <summary>
	/// The download queue: AddToList starts an item's download (through its Downloader) on the
	/// engine's WWW. The item's state tells how it went; its callback runs when it is done.
	/// </summary>
	public static class UtilityWWW
	{
		#region Nested types
		/// <summary>
		/// Called with the item when its download finished or failed.
		/// </summary>
		public delegate void Callback(IObjectToLoad pObject);

		public enum ADD_RESULT
		{
			/// <summary>The download started.</summary>
			Added,
			/// <summary>The item's value was in the cache and is applied; nothing is downloaded. An item not loaded before is called back.</summary>
			AlreadyLoaded,
			/// <summary>The item is already loading.</summary>
			AlreadyInList,
			/// <summary>The item cannot load (no URL or target); its state is SKIPPED.</summary>
			NotLoadable,
		}

		public enum LOAD_STATE
		{
			UNDEFINED,
			LOADING,
			LOADED,
			/// <summary>Not loadable; nothing was downloaded.</summary>
			SKIPPED,
			/// <summary>The download failed (the loader's GetError tells why).</summary>
			ERROR,
			/// <summary>The download arrived but is no valid value for the item.</summary>
			Failure,
			ToDelete,
			/// <summary>Cancelled while loading.</summary>
			Removed,
			Error = ERROR,
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Starts loading pObject (again, if it was done), giving it a Downloader when it has none.
		/// </summary>
		public static ADD_RESULT AddToList(IObjectToLoad pObject)
		{
			Downloader pLoader = pObject.GetLoader();
			if (pLoader == null)
			{
				pLoader = new Downloader(pObject);
				pObject.SetLoader(pLoader);
			}
			return pLoader.Start();
		}
		#endregion
	}
}
