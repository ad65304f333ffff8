/*
 * The lowercase gameObject and name match Unity Component members, so components satisfy them;
 * editor scan hooks are added.
 */
using UnityEngine;

namespace Solmevio.Utils
{
    public interface IAutoReference 
    {
        GameObject gameObject {
            get;
        }
        string name {
            get;
        }
        void EditorOnScanStart(bool bInverse);
        void EditorOnScan(bool bInverse);
    }
}
