/*
 * Internal cache whose store, presence and lookup calls each take a key plus a signature, with an
 * ignore list and per-key clearing.
 */
namespace Solmevio.Utils.Collections{

	internal interface IOktCachedSignedString<T>{


		bool ClearCache();

		bool ClearCache( string sKey );

		void AddToIgnoreList( string sKey );

		bool CacheIt( string sKey, string sSig, T value );

        bool IsCached( string sKey, string sSig );

		bool TryGetValue( string sKey, string sSig, out T value );
		

    }
}
